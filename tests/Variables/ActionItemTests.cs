/*
 * Integration tests of action items against the temporary store. Each test gets its own
 * environment id and a manager with one package added, and checks results through a second
 * AMUIDataManager opened on the same id. They cover saving, renaming and deleting an action item
 * with its files, and saving and deleting one of its variables. They also cover copying imported
 * files and folders in from another environment, and reading external action definitions.
 */
using System;
using System.IO;
using System.Linq;
using BraviDor.Data;
using BraviDor.Data.Types;
using BraviDor.UI.Data;
using Xunit;
using File = System.IO.File;

namespace BraviDor.Tests.Variables
{
	public class ActionItemTests
	{
		/// <summary>
		/// Touching TestStore runs its static constructor first, so the registry names the
		/// temporary store before the manager below is created.
		/// </summary>
		private readonly Guid environmentId = TestStore.NewEnvironmentId();
		private readonly AMUIDataManager manager;
		private readonly Package package = new Package { Name = "App" };
		private readonly ActionItem item = new ActionItem { ActionSetId = Guid.NewGuid(), Name = "Install" };

		public ActionItemTests()
		{
			manager = new AMUIDataManager(environmentId);
			manager.AddPackage(package);
		}

		/// <summary>
		/// A fresh manager on the same environment, so the result shows what reached the store
		/// rather than the in-memory objects.
		/// </summary>
		private ActionSet StoredSet() => new AMUIDataManager(environmentId).Environment.Packages.Single().ActionSets.Single();

		/// <summary>
		/// Expects exactly one variable holding a File and returns its Path.
		/// </summary>
		private static string PathOf(ActionItem actionItem) => ((BraviDor.Data.Types.File)actionItem.Variables.Single().Value).Path;

		[Fact]
		public void ActionItems_AreKeptWithTheirFiles()
		{
			item.Variables.Add(new ActionItemVariable { ParentId = package.Id, Type = typeof(BraviDor.Data.Types.File), Value = new BraviDor.Data.Types.File { Path = "setup.cmd" } });
			manager.AddActionItem(package.Id, item);
			item.Name = "Install app";
			manager.SaveActionItem(package.Id, item.ActionSetId, item.Id);
			// The item's files live under the package path in AI\<item id>; the test writes one
			// file there itself.
			var files = Path.Combine(package.Path, "AI", item.Id.ToString());
			Directory.CreateDirectory(files);
			File.WriteAllText(Path.Combine(files, "setup.cmd"), "run");

			var reopened = new AMUIDataManager(environmentId);
			var set = reopened.Environment.Packages.Single().ActionSets.Single();
			Assert.Equal(item.ActionSetId, set.Id);
			Assert.Equal("Install app", set.ActionItems.Single().Name);
			Assert.Equal("setup.cmd", PathOf(set.ActionItems.Single()));
			// After a plain reopen the path is still the stored name "setup.cmd". ReadActionItems
			// with true turns it into the full path inside the item's files folder.
			reopened.ReadActionItems(package.Id, true);
			Assert.Equal(Path.Combine(files, "setup.cmd"), PathOf(reopened.Environment.Packages.Single().ActionSets.Single().ActionItems.Single()));

			manager.DeleteActionItemFiles(item);
			Assert.False(Directory.Exists(files));
			manager.DeleteActionItem(package.Id, item.ActionSetId, item.Id);
			Assert.Empty(StoredSet().ActionItems);
		}

		[Fact]
		public void ActionItemVariable_IsSavedAndDeletedWithItsItem()
		{
			var variable = new ActionItemVariable { ParentId = package.Id, Value = "a" };
			item.Variables.Add(variable);
			manager.AddActionItem(package.Id, item);
			// The edit is made on a clone that item does not hold, so "b" can reach the store only
			// through SaveVariable.
			var edited = (ActionItemVariable)variable.Clone();
			edited.Value = "b";

			manager.SaveVariable(edited);
			Assert.Equal("b", StoredSet().ActionItems.Single().Variables.Single().Value);
			manager.DeleteVariable(edited);
			Assert.Empty(StoredSet().ActionItems.Single().Variables);
		}

		[Fact]
		public void ReplaceImportedVariables_ImportsCopiesIntoThisEnvironment()
		{
			var source = Path.Combine(TestStore.NewFolder(), "tool.exe");
			File.WriteAllText(source, "exe");
			// A second environment does the import, so both values start out belonging to that
			// environment.
			var other = new AMUIDataManager(TestStore.NewEnvironmentId());
			var imported = other.ImportFile(source, "*.exe");
			item.Variables.Add(new ActionItemVariable { Type = typeof(ImportedFile), Value = imported });
			item.Variables.Add(new ActionItemVariable { Type = typeof(ImportedFolder), Value = other.ImportFolder(Path.GetDirectoryName(source), package.Id) });

			// Afterwards the variables hold new imported objects with new ids. Their files,
			// located with GetPath for this environment, keep the original content.
			manager.ReplaceImportedVariables(item, package.Id);

			var file = (ImportedFile)item.Variables[0].Value;
			var folder = (ImportedFolder)item.Variables[1].Value;
			Assert.NotEqual(imported.Id, file.Id);
			Assert.Equal("exe", File.ReadAllText(manager.GetPath(file, environmentId)));
			Assert.Equal("exe", File.ReadAllText(Path.Combine(manager.GetPath(folder, environmentId), "tool.exe")));
		}

		[Fact]
		public void ExternalActions_AreReadFromTheActionsFolder()
		{
			// External actions sit in config\actions under the environment's folder, with Name.xml
			// for the definitions and a Name subfolder for their files.
			var folder = Path.Combine(TestStore.Central, environmentId.ToString(), "config", "actions");
			// Before the XML exists the read returns null.
			Assert.Null(manager.ReadExternalActions("Site"));
			Directory.CreateDirectory(Path.Combine(folder, "Site"));
			File.WriteAllText(Path.Combine(folder, "Site.xml"), "<Actions><Action Name=\"Run\" /></Actions>");
			File.WriteAllText(manager.GetExternalActionPath("Site", "run.ps1"), "x");

			Assert.Equal("Run", (string)manager.ReadExternalActions("Site").Root.Element("Action").Attribute("Name"));
			Assert.True(File.Exists(Path.Combine(folder, "Site", "run.ps1")));
		}
	}
}
