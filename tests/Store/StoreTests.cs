/*
 * Checks the XML store behind AMUIDataManager, using one fresh environment per test instance.
 * Objects are added or saved through one manager. Reopen builds a new manager on the same id, so
 * assertions read what is on disk. Covered are paths from the registry and the default
 * environment, skipping and listing corrupt XML, layers, collections, packages and categories.
 * Computers, user-targeted layers, auditing, replacement by id, cascading deletes, name validation
 * and the navigation menu built from stored objects are covered too.
 */
using System;
using System.IO;
using System.Linq;
using BraviDor.Data;
using BraviDor.Data.Auditing;
using BraviDor.Data.Types;
using BraviDor.UI.Data;
using Xunit;

namespace BraviDor.Tests.Store
{
	public class StoreTests
	{
		/// <summary>
		/// Each test instance gets its own environment id, so tests do not see each other's
		/// objects.
		/// </summary>
		private readonly Guid environmentId = TestStore.NewEnvironmentId();
		private readonly AMUIDataManager manager;

		public StoreTests()
		{
			manager = new AMUIDataManager(environmentId);
		}

		/// <summary>
		/// The environment is read again from disk, so changes held only in memory by manager would
		/// not show.
		/// </summary>
		private AMUIDataManager Reopen() => new AMUIDataManager(environmentId);

		[Fact]
		public void OpenEnvironment_ByDefaultAndById_WithRegistryPaths()
		{
			// Both central-path lookups resolve to TestStore.Central, and the local path is its
			// local subfolder.
			Assert.Equal(TestStore.Central, manager.GetCentralPath());
			Assert.Equal(TestStore.Central, manager.GetCentralPathFromRegistry());
			Assert.Equal(Path.Combine(TestStore.Central, "local"), manager.GetLocalPathFromRegistry());
			Assert.Equal(TestStore.DefaultEnvironmentId.ToString(), manager.GetDefaultEnvironmentId());
			// A manager made without an id opens the default environment.
			Assert.Equal(TestStore.DefaultEnvironmentId, new AMUIDataManager().Environment.Id);

			var environment = manager.Environment;
			// Reading the manager's own id returns the same Environment instance it already holds.
			Assert.Same(environment, manager.ReadEnvironment(environmentId));
			Assert.Equal(environmentId, environment.Id);
			// Guid.Empty falls back to the default environment.
			Assert.Equal(TestStore.DefaultEnvironmentId, manager.ReadEnvironment(Guid.Empty).Id);

			var file = new BraviDor.Data.Types.File { Path = @"C:\src\setup.msi" };
			Assert.Equal(Path.Combine($"{TestStore.Central}\\{environmentId}\\config\\files", file.Id.ToString(), "setup.msi"), manager.GetPath(file, environmentId));
			var folder = new Folder();
			Assert.Equal(Path.Combine($"{TestStore.Central}\\{environmentId}\\config\\files", folder.Id.ToString()), manager.GetPath(folder, environmentId));
		}

		[Fact]
		public void CorruptedFile_IsSkippedAndListed()
		{
			manager.AddLayer(new Layer { Name = "Good" });
			manager.CheckFilesStructure();
			var broken = Path.Combine(TestStore.Central, environmentId.ToString(), "config", "layers", "broken.xml");
			// Truncated XML that cannot be parsed.
			System.IO.File.WriteAllText(broken, "<Layer Id=");

			manager.ReadEnvironment(environmentId);

			// The good layer still loads, the broken file is listed, and reading again does not
			// list it twice.
			Assert.Equal("Good", manager.Environment.Layers.Single().Name);
			Assert.Equal(broken, manager.GetCorruptedXmlFileList().Single().Path);
			manager.ReadEnvironment(environmentId);
			Assert.Single(manager.GetCorruptedXmlFileList());
		}

		[Fact]
		public void Layers_AreKeptWithTheirPackagesInOrder()
		{
			var first = new Package { Name = "First" };
			var second = new Package { Name = "Second" };
			manager.AddPackage(first);
			manager.AddPackage(second);
			var layer = new Layer { Name = "Base" };
			// The entries are added with positions 2 then 1, and the stored layer lists them by
			// position, First then Second.
			layer.Packages.Add(new LayerPackage(second, 2));
			layer.Packages.Add(new LayerPackage(first, 1));
			manager.AddLayer(layer);
			layer.Name = "Base layer";
			// SaveLayer writes the renamed layer by id.
			manager.SaveLayer(layer.Id);

			var stored = Reopen().Environment.Layers.Single();
			Assert.Equal("Base layer", stored.Name);
			Assert.Equal(new[] { "First", "Second" }, stored.Packages.Select(p => p.Package.Name));
		}

		[Fact]
		public void Collections_AreKeptWithParentAndLayers()
		{
			var layer = new Layer { Name = "Office" };
			manager.AddLayer(layer);
			var parent = new Collection { Name = "All" };
			manager.AddCollection(parent);
			var child = new Collection { Name = "Laptops", Parent = parent };
			child.Layers.Add(new CollectionLayer(layer, 1));
			manager.AddCollection(child);

			var reopened = Reopen();
			var stored = reopened.Environment.Collections.Single(c => c.Name == "Laptops");
			Assert.Equal(parent.Id, stored.ParentId);
			Assert.Equal("All", stored.Parent.Name);
			Assert.Equal("Office", stored.Layers.Single().Layer.Name);
			// The name check is case-insensitive within a parent: laptops clashes under All, while
			// under Laptops itself no child has that name.
			Assert.True(reopened.CheckForExistingCollectionName("laptops", parent));
			Assert.False(reopened.CheckForExistingCollectionName("Laptops", stored));
			Assert.True(reopened.CheckIfParentCollectionWithIdExists(parent.Id));
		}

		[Fact]
		public void PackagesAndCategories_AreKept()
		{
			var root = new PackageCategory { Name = "Software" };
			var office = new PackageCategory { Name = "Office", Parent = root };
			manager.AddPackageCategory(root);
			manager.AddPackageCategory(office);
			// The media revision is kept by its number only, here 3.
			var package = new Package { Name = "Writer", PackageCategory = office, MediaRevision = new MediaRevision(Guid.NewGuid(), 3) };
			manager.AddPackage(package);

			var stored = Reopen().Environment.Packages.Single();
			Assert.Equal("Writer", stored.Name);
			Assert.Equal("Office", stored.PackageCategory.Name);
			Assert.Equal(root.Id, stored.PackageCategory.ParentId);
			Assert.Equal(3, stored.MediaRevision.Revision);
			// A package's folder is config/packages/<package id> in its environment.
			Assert.Equal(Path.Combine(TestStore.Central, environmentId.ToString(), "config", "packages", package.Id.ToString()), stored.Path);
			Assert.True(manager.DoesPackageExist(package.Id));
		}

		[Fact]
		public void ComputersAndUserTargetedLayers_AreKept()
		{
			var computer = new Computer { Name = "localhost" };
			manager.AddComputer(computer);
			computer.CollectionId = Guid.NewGuid();
			manager.SaveComputer(computer.Id);
			var utl = new UserTargetedLayer { Name = "Finance" };
			manager.AddUserTargetedLayer(utl);

			var environment = Reopen().Environment;
			Assert.Equal(computer.CollectionId, environment.Computers.Single().CollectionId);
			Assert.Equal("Finance", environment.UserTargetedLayers.Single().Name);
			// localhost resolves to an address, while a host that cannot be resolved gives an
			// empty host name instead of throwing.
			Assert.NotEmpty(environment.Computers.Single().GetIpAddress());
			Assert.Equal(string.Empty, new Computer { Name = "no-such-host.invalid" }.GetHostName());

			manager.DeleteComputer(computer.Id);
			manager.DeleteUserTargetedLayer(utl.Id);
			environment = Reopen().Environment;
			Assert.Empty(environment.Computers);
			Assert.Empty(environment.UserTargetedLayers);
		}

		[Fact]
		public void Auditing_RecordsInsertsAndIsCleared()
		{
			// Records come back in the order written. InsertLayer with ChangeType.Add writes its
			// own record, stamped with the current user's name.
			manager.AddAuditingRecord(Guid.NewGuid(), "Manual", "Package", ChangeType.Edit);
			var layer = new Layer { Name = "Inserted" };
			manager.InsertLayer(layer, ChangeType.Add);

			var records = Reopen().ReadAuditingRecords();
			Assert.Equal(new[] { "Manual", "Inserted" }, records.Select(r => r.ObjectName));
			Assert.Equal(ChangeType.Add, records[1].ChangeType);
			Assert.Equal(System.Environment.UserName, records[1].UserName);

			manager.DeleteAllAuditingRecords();
			Assert.Empty(manager.ReadAuditingRecords());
		}

		[Fact]
		public void Insert_ReplacesTheObjectWithTheSameId()
		{
			var package = new Package { Name = "Old" };
			manager.AddPackage(package);
			var layer = new Layer { Name = "L" };
			layer.Packages.Add(new LayerPackage(package, 1));
			manager.AddLayer(layer);

			var replacement = new Package { Id = package.Id, Name = "New" };
			// Inserting a package with an existing id replaces it, and the layer that refers to
			// that id sees the new one.
			manager.InsertPackage(replacement);

			var environment = Reopen().Environment;
			Assert.Equal("New", environment.Packages.Single().Name);
			Assert.Equal("New", environment.Layers.Single().Packages.Single().Package.Name);
		}

		[Fact]
		public void Delete_RemovesWhatPointsAtTheObject()
		{
			var category = new PackageCategory { Name = "Tools" };
			manager.AddPackageCategory(category);
			var package = new Package { Name = "Zip", PackageCategory = category };
			manager.AddPackage(package);
			var layer = new Layer { Name = "Tools layer" };
			layer.Packages.Add(new LayerPackage(package, 1));
			manager.AddLayer(layer);
			var collection = new Collection { Name = "Desktops" };
			collection.Layers.Add(new CollectionLayer(layer, 1));
			manager.AddCollection(collection);

			// Each delete clears what refers to the deleted object. The category is unset on its
			// package. The package is removed from the layer along with its folder. The layer is
			// dropped from the collection.
			manager.DeletePackageCategory(category.Id);
			Assert.Null(Reopen().Environment.Packages.Single().PackageCategory);

			manager.DeletePackage(package.Id);
			Assert.False(Directory.Exists(package.Path));
			Assert.Empty(Reopen().Environment.Layers.Single().Packages);

			manager.DeleteLayer(layer.Id);
			Assert.Empty(Reopen().Environment.Collections.Single().Layers);

			manager.DeleteCollection(collection.Id);
			Assert.Empty(Reopen().Environment.Collections);
		}

		[Fact]
		public void NameValidation()
		{
			manager.AddLayer(new Layer { Name = "Base" });
			manager.AddPackage(new Package { Name = "Writer" });

			// Layer names that are blank or duplicate an existing one in any case fail when the
			// second argument is true, while with false the existing name Base passes. Package
			// names fail when empty or a duplicate in any case.
			Assert.False(manager.ValidateLayerName(" ", true));
			Assert.False(manager.ValidateLayerName("base", true));
			Assert.True(manager.ValidateLayerName("Base", false));
			Assert.True(manager.ValidateLayerName("Other", true));
			Assert.False(manager.ValidatePackageName("WRITER"));
			Assert.False(manager.ValidatePackageName(""));
			Assert.True(manager.ValidatePackageName("Reader"));
		}

		[Fact]
		public void NavigationMenu_ListsTheStoredObjects()
		{
			// The menu reads from the shared controller. It is pointed at this environment before
			// the objects are added and reads it again afterwards, so it holds them.
			UIDataController.Controller.Manager.ReadEnvironment(environmentId);
			var category = new PackageCategory { Name = "Office" };
			manager.AddPackageCategory(category);
			manager.AddPackage(new Package { Name = "Writer", PackageCategory = category });
			manager.AddPackage(new Package { Name = "Orphan" });
			manager.AddLayer(new Layer { Name = "Base" });
			var parent = new Collection { Name = "All" };
			manager.AddCollection(parent);
			manager.AddCollection(new Collection { Name = "Laptops", Parent = parent });
			manager.AddUserTargetedLayer(new UserTargetedLayer { Name = "Finance" });
			UIDataController.Controller.Manager.ReadEnvironment(environmentId);

			var menu = new AMMenuReader().CreateRootMenu();

			// The root items come in fixed order. Laptops is nested under All, and a package
			// without a category appears under Lost and Found.
			Assert.Equal(new[] { "Dashboard", "Collections", "Layers", "Packages", "Media", "User targeted layers" }, menu.Items.Select(i => i.Title));
			Assert.Equal("Laptops", menu.Items[1].SubItems.Single().SubItems.Single().Title);
			Assert.Equal("Base", menu.Items[2].SubItems.Single().Title);
			Assert.Equal(new[] { "Office", "Lost and Found" }, menu.Items[3].SubItems.Select(i => i.Title));
			Assert.Equal("Writer", menu.Items[3].SubItems[0].SubItems.Single().Title);
			Assert.Equal("Orphan", menu.Items[3].SubItems[1].SubItems.Single().Title);
			Assert.Equal("Finance", menu.Items[5].SubItems.Single().Title);
		}
	}
}
