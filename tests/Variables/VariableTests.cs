/*
 * Integration tests of variables against the temporary store, each with its own environment
 * holding one package named App. Most tests change data through AMUIDataManager and confirm it
 * with Reopen, which reads the environment back from the store. Others use the shared
 * UIDataController manager after ReadEnvironment points it at this test's environment. They cover
 * filters, moving a variable between private and global, filter expression rules, collection
 * overrides, and the lookup of packages with global variables. They also check that each value
 * type survives a save and reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BraviDor.Data;
using BraviDor.Data.Types;
using BraviDor.UI.Data;
using BraviDor.UI.Entities;
using Xunit;

namespace BraviDor.Tests.Variables
{
	public class VariableTests
	{
		private readonly Guid environmentId = TestStore.NewEnvironmentId();
		private readonly AMUIDataManager manager;
		private readonly Package package = new Package { Name = "App" };

		public VariableTests()
		{
			manager = new AMUIDataManager(environmentId);
			manager.AddPackage(package);
		}

		private AMUIDataManager Reopen() => new AMUIDataManager(environmentId);

		/// <summary>
		/// Global variables keep the package id as ParentId but are expected in
		/// Environment.Variables, while variables without a global scope land in the package's
		/// PrivateVariables.
		/// </summary>
		private Variable Global(object value) => new Variable { ParentId = package.Id, Value = value, VariableScope = new VariableScope { IsGlobal = true } };

		[Fact]
		public void SaveAndDeleteVariable_KeepAndDropItsFilters()
		{
			var variable = Global("80");
			// The last argument sets the filter's order. The second filter is added after
			// AddVariable and reaches the store with SaveVariable, and the reopened list keeps the
			// order WEB*, DB01.
			variable.VariableFilters.Add(new VariableFilter(variable, "WEB*", "8080", 1));
			manager.AddVariable(variable);
			variable.Value = "81";
			variable.VariableFilters.Add(new VariableFilter(variable, "DB01", "1433", 2));
			manager.SaveVariable(variable);

			var stored = Reopen().Environment.Variables.Single();
			Assert.Equal("81", stored.Value);
			Assert.Equal(new[] { "WEB*", "DB01" }, stored.VariableFilters.Select(f => f.FilterExpression));

			// Delete is given a clone read from the store, not the object manager holds. It still
			// clears memory, the store, and the package's folder under config\filters.
			manager.DeleteVariable((Variable)stored.Clone());
			Assert.Empty(manager.Environment.Variables);
			Assert.Empty(Reopen().Environment.Variables);
			Assert.Empty(Directory.GetFiles(Path.Combine(TestStore.Central, environmentId.ToString(), "config", "filters", package.Id.ToString())));
		}

		[Fact]
		public void UIVariable_SavesAndDeletesThroughTheController()
		{
			// UIVariable.Save and Delete act on the shared controller's manager, so that manager
			// is first switched to this test's environment.
			var controller = UIDataController.Controller.Manager;
			controller.ReadEnvironment(environmentId);
			var variable = new Variable { ParentId = package.Id, Value = @"C:\App" };

			new UIVariable(variable).Save();
			Assert.Equal(@"C:\App", Reopen().Environment.Packages.Single().PrivateVariables.Single().Value);

			new UIVariable(variable).Delete();
			Assert.Empty(controller.Environment.Packages.Single().PrivateVariables);
			Assert.Empty(Reopen().Environment.Packages.Single().PrivateVariables);
		}

		[Fact]
		public void ChangeVariableGlobality_MovesTheVariableWithValueAndFilters()
		{
			var variable = new Variable { ParentId = package.Id, Type = typeof(bool), Value = true };
			variable.VariableFilters.Add(new VariableFilter(variable, "LAB-?", false, 1));
			manager.AddVariable(variable);

			// Going global moves the variable, with its value and filter, from PrivateVariables to
			// Environment.Variables. Going back returns it to the package under the same id.
			manager.ChangeVariableGlobality(variable.Id, package.Id, true);
			var environment = Reopen().Environment;
			Assert.Empty(environment.Packages.Single().PrivateVariables);
			Assert.True(environment.Variables.Single().VariableScope.IsGlobal);
			Assert.Equal(true, environment.Variables.Single().Value);
			Assert.Equal("LAB-?", environment.Variables.Single().VariableFilters.Single().FilterExpression);

			manager.ChangeVariableGlobality(variable.Id, package.Id, false);
			Assert.Empty(manager.Environment.Variables);
			Assert.Empty(Reopen().Environment.Variables);
			Assert.Equal(variable.Id, Reopen().Environment.Packages.Single().PrivateVariables.Single().Id);
		}

		[Fact]
		public void SettingFilter_IsAddedAndRemoved()
		{
			var variable = new Variable { ParentId = package.Id, Value = "a" };
			manager.AddVariable(variable);
			var filter = new VariableFilter(variable, "SRV*;WS-01", "b", 1);

			// One filter may list several name patterns separated by semicolons. AddSettingFilter
			// puts this very object into the variable's filters and stores it, and
			// RemoveSettingFilter takes it out of both.
			Assert.True(manager.ValidateVariableFilter(filter));
			manager.AddSettingFilter(package.Id, filter);
			Assert.Same(filter, variable.VariableFilters.Single());
			Assert.Equal("b", Reopen().Environment.Packages.Single().PrivateVariables.Single().VariableFilters.Single().Value);

			manager.RemoveSettingFilter(package.Id, filter);
			Assert.Empty(variable.VariableFilters);
			Assert.Empty(Reopen().Environment.Packages.Single().PrivateVariables.Single().VariableFilters);
		}

		[Fact]
		public void FilterExpression_IsComputerNamePatternsSplitBySemicolon()
		{
			// Patterns may use * and ?, dots, dashes, underscores and a space after a semicolon.
			// Null, blank, a trailing semicolon, an = sign and a space inside a name are rejected.
			foreach (var valid in new[] { "WEB01", "web-*.corp", "A?; B_*" })
			{
				Assert.True(manager.ValidateVariableFilter(new VariableFilter { FilterExpression = valid }), valid);
			}
			foreach (var invalid in new[] { null, "", " ", "SRV*;", "Name=WEB", "a b" })
			{
				Assert.False(manager.ValidateVariableFilter(new VariableFilter { FilterExpression = invalid }), invalid);
			}
		}

		[Fact]
		public void Overrides_ArePreparedForSaving_AndObsoleteOnesDeleted()
		{
			var ui = UIDataController.Controller.Manager;
			ui.ReadEnvironment(environmentId);
			var changed = Global("a");
			var same = Global("b");
			var owned = Global("c");
			new[] { changed, same, owned }.ToList().ForEach(ui.AddVariable);
			var collection = new Collection { Name = "Site" };
			collection.OverriddenVariables.Add(new OverriddenVariable(owned));
			ui.AddCollection(collection);
			var edited = (Variable)changed.Clone();
			edited.Value = "x";

			// The list mirrors what an editor shows: an edited clone counts as an override, and a
			// UIVariable over the unchanged global "same" adds nothing. A UIVariable over the
			// collection's own override keeps it, so the result is changed (now "x") followed by
			// owned.
			ui.PrepareOverriddenVariablesForSaving(collection, new List<IVariable> { edited, new UIVariable(same), new UIVariable(collection.OverriddenVariables[0]) });
			Assert.Equal(new[] { changed.Id, owned.Id }, collection.OverriddenVariables.Select(v => v.Id));
			Assert.Equal("x", collection.OverriddenVariables[0].Value);

			ui.SaveCollection(collection.Id);
			// Deleting the global variable leaves its override obsolete; DeleteObsoleteOverrides
			// drops it from the stored collection and keeps owned.
			ui.DeleteVariable(changed);
			ui.DeleteObsoleteOverrides();
			Assert.Equal(owned.Id, Reopen().Environment.Collections.Single().OverriddenVariables.Single().Id);
		}

		[Fact]
		public void ChildCollection_InheritsItsParentsOverride_UnlessChanged()
		{
			var ui = UIDataController.Controller.Manager;
			ui.ReadEnvironment(environmentId);
			var variable = Global("a");
			ui.AddVariable(variable);
			var parent = new Collection { Name = "All" };
			parent.OverriddenVariables.Add(new OverriddenVariable(variable) { Value = "p" });
			ui.AddCollection(parent);
			var child = new Collection { Name = "Laptops", Parent = parent };
			// Copied from the parent's override with a new value, so it reads as a change for the
			// child.
			var edited = new OverriddenVariable(parent.OverriddenVariables[0]) { Value = "q" };

			// Passing the parent's override unchanged adds nothing to the child; the edited copy
			// then becomes the child's only override, with "q".
			ui.PrepareOverriddenVariablesForSaving(child, new List<IVariable> { new UIVariable(parent.OverriddenVariables[0]) });
			Assert.Empty(child.OverriddenVariables);
			ui.PrepareOverriddenVariablesForSaving(child, new List<IVariable> { edited });
			Assert.Equal("q", child.OverriddenVariables.Single().Value);
		}

		[Fact]
		public void PackagesWithGlobalVariables_ComeFromLayersThenTheCollection()
		{
			var layered = new Package { Name = "Layered" };
			var plain = new Package { Name = "Plain" };
			manager.AddPackage(layered);
			manager.AddPackage(plain);
			// Layered gets a global variable with no value, App gets one through Global, and Plain
			// gets none.
			manager.AddVariable(new Variable { ParentId = layered.Id, VariableScope = new VariableScope { IsGlobal = true } });
			manager.AddVariable(Global("v"));
			var layer = new Layer { Name = "Base" };
			layer.Packages.Add(new LayerPackage(plain, 1));
			layer.Packages.Add(new LayerPackage(layered, 2));
			var collection = new Collection { Name = "Site" };
			collection.Layers.Add(new CollectionLayer(layer, 1));
			collection.Packages.AddRange(new[] { plain, package, layered }.Select(p => new CollectionPackage(p)));

			// Expected order puts packages from the collection's layers first, in layer order;
			// Plain has no global variable, so only Layered appears. Then come the collection's
			// own packages not yet listed, which adds App without repeating Layered.
			Assert.Equal(new[] { "Layered", "App" }, manager.GetPackagesWithGlobalVariables(collection).Select(p => p.Name));
		}

		[Fact]
		public void Values_OfEveryType_ComeBackEqual()
		{
			var list = new List { Value = "b" };
			list.PossibleValues.AddRange(new[] { "a", "b" });
			var values = new object[] { "text", true, new BraviDor.Data.Types.File { Path = "a.msi", ExtensionFilter = "*.msi" }, new Folder { Path = @"C:\d" }, list, new Credentials { UserName = @"DOM\u", Password = "p" }, new ImportedFile { Path = "f" }, new ImportedFolder { Path = "d" } };
			for (var i = 0; i < values.Length; i++)
			{
				// DisplayOrderNumber holds the index, so the reopened variables can be sorted back
				// into the order of values.
				manager.AddVariable(new Variable { ParentId = package.Id, Type = values[i].GetType(), Value = values[i], DisplayOrderNumber = i });
			}

			var stored = Reopen().Environment.Packages.Single().PrivateVariables.OrderBy(v => v.DisplayOrderNumber).ToList();
			Assert.Equal(values.Select(v => v.GetType()), stored.Select(v => v.Type));
			// Values are compared by their XML form, so objects with equal content match whatever
			// their Equals does.
			Assert.Equal(values.Select(Xml), stored.Select(v => Xml(v.Value)));
		}

		/// <summary>
		/// Puts the runtime type name before the XmlSerializer output, so equal XML from two
		/// different types still compares unequal.
		/// </summary>
		private static string Xml(object value)
		{
			var writer = new StringWriter();
			new XmlSerializer(value.GetType()).Serialize(writer, value);
			return value.GetType() + writer.ToString();
		}
	}
}
