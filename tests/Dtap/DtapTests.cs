/*
 * Exercises promotion of objects from a Test environment to the next stage of a DTAP chain through
 * DtapController, checking each result by reopening the Acceptance environment from the store.
 * Each test instance creates two environment folders under TestStore.Central. It then appends a
 * chain linking them to the shared DtapChains.xml and makes Test the shared UIDataController's
 * environment. Source objects are written into Test through an AMUIDataManager. A controller
 * pointed at Acceptance then reads that environment and inserts the chosen objects there.
 * Assertions build a new AMUIDataManager for Acceptance, so they see what was saved rather than
 * objects held in memory.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BraviDor.Data;
using BraviDor.Data.Auditing;
using BraviDor.Data.Types;
using BraviDor.UI.Data;
using BraviDor.UI.Data.Dtap;
using Xunit;
using File = System.IO.File;

namespace BraviDor.Tests.Dtap
{
	/// <summary>
	/// A chain of two environments, Test and Acceptance, with the shared controller on Test.
	/// </summary>
	public class DtapTests
	{
		/// <summary>
		/// Field initializers run before the constructor body, so both environment folders exist
		/// before the chain is written and before Test is read.
		/// </summary>
		private readonly Guid test = NewEnvironment("Test", EnvironmentType.Test);
		private readonly Guid acceptance = NewEnvironment("Acceptance", EnvironmentType.Acceptance);
		/// <summary>
		/// Manager for the Test environment; every test writes its source objects through it.
		/// </summary>
		private readonly AMUIDataManager current;

		public DtapTests()
		{
			// The chain must be on disk before the shared controller reads Test. DtapController
			// instances in these tests take their current environment from the environment that
			// controller last read.
			AddChain(test, acceptance);
			UIDataController.Controller.Manager.ReadEnvironment(test);
			current = new AMUIDataManager(test);
		}

		private static Guid NewEnvironment(string name, EnvironmentType type)
		{
			// The environment lives in a folder named by its id under the central store, with its
			// definition in config/Environment.xml.
			var id = TestStore.NewEnvironmentId();
			var config = Path.Combine(TestStore.Central, id.ToString(), "config");
			Directory.CreateDirectory(config);
			// The Type attribute holds the enum name, so EnvironmentType.Test is written as
			// Type="Test".
			new XElement("Environment", new XAttribute("Name", name), new XAttribute("Type", type)).Save(Path.Combine(config, "Environment.xml"));
			return id;
		}

		/// <summary>
		/// Adds a chain to the store's DtapChains.xml, keeping the chains of other tests.
		/// </summary>
		private static void AddChain(params Guid[] environmentIds)
		{
			var path = Path.Combine(TestStore.Central, "DtapChains.xml");
			// Loading the existing file first keeps chains added by other tests; a new DtapChains
			// root is made only when the file is missing.
			var chains = File.Exists(path) ? XElement.Load(path) : new XElement("DtapChains");
			// Each chain gets a fresh id and lists its environments in the order passed, so for
			// (test, acceptance) Acceptance is the stage after Test.
			chains.Add(new XElement("DtapChain", new XAttribute("Id", Guid.NewGuid()), new XAttribute("Name", "Chain"),
				environmentIds.Select(id => new XElement("Environment", new XAttribute("Id", id)))));
			chains.Save(path);
		}

		private DtapController OpenNext()
		{
			// ReadNextEnvironment runs straight away, so the returned controller has the next
			// environment loaded before any Insert call.
			var controller = new DtapController { NextEnvironmentId = acceptance };
			controller.ReadNextEnvironment();
			return controller;
		}

		private static Variable NewVariable(Guid parentId, bool isGlobal, string value)
		{
			// Name and Value are both set to the given text. The scope flag decides whether the
			// variable is private to the package (read back through PrivateVariables) or global
			// (read back through Environment.Variables).
			return new Variable { Name = value, ParentId = parentId, Value = value, VariableScope = new VariableScope { IsGlobal = isGlobal } };
		}

		[Fact]
		public void NextEnvironments_AreTheNextStageOfTheChain()
		{
			var controller = OpenNext();

			// With Test current and the chain Test then Acceptance, Acceptance is the single
			// candidate.
			var next = controller.AvailableEnvironments.Single();
			Assert.Equal(acceptance, next.Id);
			Assert.Equal("Acceptance", next.Name);
			Assert.Equal(EnvironmentType.Acceptance, controller.NextEnvironmentType);
			Assert.Equal(acceptance, controller.NextEnvironment.Id);
			// GetDtapChain returns the chain's environments in stage order.
			Assert.Equal(new[] { test, acceptance }, controller.GetDtapChain(acceptance).Environments.Select(e => e.Id));
		}

		[Fact]
		public void NoNextEnvironment_AtTheLastStageOrWithoutAChain()
		{
			// Acceptance is the last stage, so with it current there is nothing to promote to.
			UIDataController.Controller.Manager.ReadEnvironment(acceptance);
			Assert.Empty(new DtapController().AvailableEnvironments);

			// An environment that belongs to no chain also offers no target, and GetDtapChain
			// returns null for it.
			var alone = NewEnvironment("Alone", EnvironmentType.Development);
			UIDataController.Controller.Manager.ReadEnvironment(alone);
			var controller = new DtapController();
			Assert.Empty(controller.AvailableEnvironments);
			Assert.Null(controller.GetDtapChain(alone));
		}

		[Fact]
		public void PromotedPackage_HasItsFilesVariablesAndCategory()
		{
			var software = new PackageCategory { Name = "Software" };
			var office = new PackageCategory { Name = "Office", Parent = software };
			current.AddPackageCategory(software);
			current.AddPackageCategory(office);
			var package = new Package { Name = "Writer", PackageCategory = office };
			current.AddPackage(package);
			// The icon, a Files folder and a nested AI/sub folder are written into the package's
			// folder so that promotion has files at several depths to copy.
			File.WriteAllText(package.IconPath, "png");
			Directory.CreateDirectory(Path.Combine(package.Path, "Files"));
			File.WriteAllText(Path.Combine(package.Path, "Files", "setup.msi"), "msi");
			Directory.CreateDirectory(Path.Combine(package.Path, "AI", "sub"));
			File.WriteAllText(Path.Combine(package.Path, "AI", "sub", "script.ps1"), "ps1");
			current.AddVariable(NewVariable(package.Id, false, "private"));
			var global = NewVariable(package.Id, true, "new");
			current.AddVariable(global);
			// The global variable is stored in Acceptance first under the same id with value old.
			// The single variable with value new read back afterwards shows that promotion
			// replaces it rather than adding a second one.
			var old = NewVariable(package.Id, true, "old");
			old.Id = global.Id;
			new AMUIDataManager(acceptance).AddVariable(old);

			var controller = OpenNext();
			// The package passed is the one the controller read from Test, not the local object.
			controller.InsertPackage(controller.CurrentEnvironment.Packages.Single());

			var next = new AMUIDataManager(acceptance).Environment;
			var promoted = next.Packages.Single();
			Assert.Equal("Writer", promoted.Name);
			// The category's parent arrives as well, so the whole category tree reaches
			// Acceptance.
			Assert.Equal("Software", promoted.PackageCategory.Parent.Name);
			Assert.Equal("png", File.ReadAllText(promoted.IconPath));
			Assert.Equal("msi", File.ReadAllText(Path.Combine(promoted.Path, "Files", "setup.msi")));
			Assert.Equal("ps1", File.ReadAllText(Path.Combine(promoted.Path, "AI", "sub", "script.ps1")));
			Assert.Equal("private", promoted.PrivateVariables.Single().Value);
			Assert.Equal("new", next.Variables.Single().Value);
		}

		[Fact]
		public void PromotedTwice_TheSecondRoundReplacesFilesIconAndVariables()
		{
			var package = new Package { Name = "Writer" };
			current.AddPackage(package);
			Directory.CreateDirectory(Path.Combine(package.Path, "Files"));
			var privateVariable = NewVariable(package.Id, false, "first");
			var global = NewVariable(package.Id, true, "first");
			current.AddVariable(privateVariable);
			current.AddVariable(global);
			// Each round writes new contents, saves both variables and promotes again with a fresh
			// controller. The asserts after the loop show that the second promotion overwrites the
			// icon, the setup file and both variables.
			foreach (var round in new[] { "first", "second" })
			{
				File.WriteAllText(package.IconPath, round);
				File.WriteAllText(Path.Combine(package.Path, "Files", "setup.msi"), round);
				privateVariable.Value = global.Value = round;
				current.SaveVariable(privateVariable);
				current.SaveVariable(global);
				var controller = OpenNext();
				controller.InsertPackage(controller.CurrentEnvironment.Packages.Single());
			}

			var next = new AMUIDataManager(acceptance).Environment;
			var promoted = next.Packages.Single();
			Assert.Equal("second", File.ReadAllText(promoted.IconPath));
			Assert.Equal("second", File.ReadAllText(Path.Combine(promoted.Path, "Files", "setup.msi")));
			Assert.Equal("second", promoted.PrivateVariables.Single().Value);
			Assert.Equal("second", next.Variables.Single().Value);
		}

		[Fact]
		public void ReplaceVariablesFromNextEnv_KeepsTheNextEnvironmentsValueAndFilters()
		{
			var package = new Package { Name = "Viewer" };
			current.AddPackage(package);
			var global = NewVariable(package.Id, true, "test value");
			current.AddVariable(global);
			var there = NewVariable(package.Id, true, "acceptance value");
			there.Id = global.Id;
			// Only the Acceptance copy carries a filter; Test's copy has none.
			there.VariableFilters.Add(new VariableFilter(there, "ACC-*", "acceptance filter", 1));
			new AMUIDataManager(acceptance).AddVariable(there);

			var controller = OpenNext();
			// Called before InsertPackage, this swaps Test's variables for their Acceptance
			// counterparts with the same id. Promotion therefore keeps the value and filter
			// already in Acceptance instead of Test's value.
			controller.ReplaceVariablesFromNextEnv(controller.CurrentEnvironment.Variables);
			controller.InsertPackage(controller.CurrentEnvironment.Packages.Single());

			var promoted = new AMUIDataManager(acceptance).Environment.Variables.Single();
			Assert.Equal("acceptance value", promoted.Value);
			var filter = promoted.VariableFilters.Single();
			Assert.Equal("ACC-*", filter.FilterExpression);
			Assert.Equal("acceptance filter", filter.Value);
		}

		[Fact]
		public void PromotedLayer_HoldsItsPromotedPackage()
		{
			var package = new Package { Name = "Reader" };
			current.AddPackage(package);
			var layer = new Layer { Name = "Base" };
			layer.Packages.Add(new LayerPackage(package, 1));
			current.AddLayer(layer);

			var controller = OpenNext();
			// The package is promoted before the layer, and the layer read back resolves its entry
			// to that package.
			controller.InsertPackage(controller.CurrentEnvironment.Packages.Single());
			controller.InsertLayer(controller.CurrentEnvironment.Layers.Single());

			var promoted = new AMUIDataManager(acceptance).Environment.Layers.Single();
			Assert.Equal("Base", promoted.Name);
			Assert.Equal("Reader", promoted.Packages.Single().Package.Name);
		}

		[Fact]
		public void PromotedCollection_WithoutItsParentThere_IsARootWithItsImportedFileAndFolder()
		{
			var plugin = Guid.NewGuid();
			// A plugin definition in Test's config/plugins folder supplies the id used as ParentId
			// by the two overridden variables.
			var plugins = Path.Combine(TestStore.Central, test.ToString(), "config", "plugins");
			Directory.CreateDirectory(plugins);
			new XElement("Plugin", new XAttribute("Id", plugin), new XAttribute("Name", "Installer")).Save(Path.Combine(plugins, $"{plugin}.xml"));
			var source = TestStore.NewFolder();
			File.WriteAllText(Path.Combine(source, "setup.msi"), "msi");
			var parent = new Collection { Name = "All" };
			current.AddCollection(parent);
			var child = new Collection { Name = "Laptops", Parent = parent };
			var file = current.ImportFile(Path.Combine(source, "setup.msi"), "*.msi");
			var folder = current.ImportFolder(source, Guid.Empty);
			child.OverriddenVariables.Add(new OverriddenVariable { ParentId = plugin, Type = typeof(ImportedFile), Value = file });
			child.OverriddenVariables.Add(new OverriddenVariable { ParentId = plugin, Type = typeof(ImportedFolder), Value = folder });
			current.AddCollection(child);

			var controller = OpenNext();
			var collection = controller.CurrentEnvironment.Collections.Single(c => c.Name == "Laptops");
			// The parent All is not promoted, so the child must become a root in Acceptance.
			Assert.True(controller.ShouldChildCollectionBeExportedAsRoot(collection));
			controller.InsertCollection(collection);

			var promoted = new AMUIDataManager(acceptance).Environment.Collections.Single();
			Assert.Equal("Laptops", promoted.Name);
			Assert.Null(promoted.Parent);
			// Imported file and folder values are rewritten to their place under Acceptance, as
			// GetPath gives it for that environment. Their contents are copied there.
			Assert.Equal(current.GetPath(file, acceptance), ((ImportedFile)promoted.OverriddenVariables[0].Value).Path);
			Assert.Equal(current.GetPath(folder, acceptance), ((ImportedFolder)promoted.OverriddenVariables[1].Value).Path);
			Assert.Equal("msi", File.ReadAllText(current.GetPath(file, acceptance)));
			Assert.Equal("msi", File.ReadAllText(Path.Combine(current.GetPath(folder, acceptance), "setup.msi")));
			// Test's own collection still points at the original path; only the promoted copy was
			// rewritten.
			Assert.Equal(file.Path, ((ImportedFile)new AMUIDataManager(test).Environment.Collections.Single(c => c.Name == "Laptops").OverriddenVariables[0].Value).Path);
		}

		[Fact]
		public void PromotedChildCollection_KeepsItsParentWhenItIsThere()
		{
			var parent = new Collection { Name = "All" };
			current.AddCollection(parent);
			current.AddCollection(new Collection { Name = "Laptops", Parent = parent });

			var controller = OpenNext();
			// Once All is in Acceptance, the child is no longer exported as a root and keeps its
			// parent's id there.
			controller.InsertCollection(controller.CurrentEnvironment.Collections.Single(c => c.Name == "All"));
			var child = controller.CurrentEnvironment.Collections.Single(c => c.Name == "Laptops");
			Assert.False(controller.ShouldChildCollectionBeExportedAsRoot(child));
			controller.InsertCollection(child);

			Assert.Equal(parent.Id, new AMUIDataManager(acceptance).Environment.Collections.Single(c => c.Name == "Laptops").ParentId);
		}

		[Fact]
		public void LeaveAuditingRecord_RecordsACopyInTheNextEnvironment()
		{
			var id = Guid.NewGuid();
			// The record is written to the next environment, not the current one, and carries
			// ChangeType.Copy.
			OpenNext().LeaveAuditingRecord(id, "Writer", nameof(Package));

			var record = new AMUIDataManager(acceptance).ReadAuditingRecords().Single();
			Assert.Equal(id, record.ObjectId);
			Assert.Equal("Writer", record.ObjectName);
			Assert.Equal(ChangeType.Copy, record.ChangeType);
		}
	}
}
