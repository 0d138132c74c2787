/*
 * Tests exporting a collection to a zip archive and importing it, whole or in parts, into other
 * environments, as well as copying packages and layers. The constructor builds the fixture from
 * the class comment in a fresh environment, in dependency order: the package, then its variables,
 * imported file and action item, then the layer, then the collection. AssertPackageWhole is the
 * shared check that a stored package kept its loose file, action item, filtered global variable
 * and imported file, and that the file sits in the receiving environment's own store. Import calls
 * name what to bring as id strings built by Ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraviDor.Data;
using BraviDor.Data.Threading;
using BraviDor.Data.Types;
using BraviDor.UI.Data;
using Xunit;
using File = System.IO.File;

namespace BraviDor.Tests.Archive
{
	/// <summary>
	/// A collection "Office" with the layer "Base" holding the package "Editor": a global variable with
	/// a filter, a private variable holding an imported file, an action item and Files\readme.txt.
	/// </summary>
	public class ArchiveTests
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so each test gets its own environment and
		/// its own archive folder.
		/// </summary>
		private readonly AMUIDataManager manager = new AMUIDataManager(TestStore.NewEnvironmentId());
		private readonly Package package = new Package { Name = "Editor" };
		private readonly Layer layer = new Layer { Name = "Base" };
		private readonly Collection collection = new Collection { Name = "Office" };
		private readonly ImportedFile setup;
		/// <summary>
		/// The archive gets a folder of its own so the cancellation test can require that folder to
		/// be empty.
		/// </summary>
		private readonly string archive = Path.Combine(TestStore.NewFolder(), "Office.zip");

		public ArchiveTests()
		{
			// The package must be stored first because the variables, the imported file and the
			// action item all take package.Id as parent.
			manager.AddPackage(package);
			var port = new Variable { Name = "Port", ParentId = package.Id, Value = "80", VariableScope = new VariableScope { IsGlobal = true } };
			// AssertPackageWhole later expects 80 as the variable's value and 8080 as the value of
			// its single filter.
			port.VariableFilters.Add(new VariableFilter(port, "PC*", "8080", 1));
			manager.AddVariable(port);
			var source = Path.Combine(TestStore.NewFolder(), "setup.msi");
			File.WriteAllText(source, "msi");
			// The returned ImportedFile becomes the value of a private variable; its id is what
			// the manifest lists and what imports must name.
			setup = manager.ImportFile(source, "*.msi", package.Id);
			manager.AddVariable(new Variable { Name = "Setup", ParentId = package.Id, Type = typeof(ImportedFile), Value = setup });
			var item = new ActionItem { ActionSetId = Guid.NewGuid(), Name = "Install" };
			item.Variables.Add(new ActionItemVariable { ParentId = package.Id, Value = "/quiet" });
			manager.AddActionItem(package.Id, item);
			// A loose file in the package's Files folder; the export must carry it, as its
			// progress message shows.
			Directory.CreateDirectory(Path.Combine(package.Path, "Files"));
			File.WriteAllText(Path.Combine(package.Path, "Files", "readme.txt"), "read me");
			// Each parent links to its child with order number 1 and is stored after that child.
			layer.Packages.Add(new LayerPackage(package, 1));
			manager.AddLayer(layer);
			collection.Layers.Add(new CollectionLayer(layer, 1));
			manager.AddCollection(collection);
		}

		private static List<string> Ids(params Guid[] ids) => ids.Select(id => id.ToString()).ToList();

		/// <summary>
		/// A progress sink without a callback, for calls whose reports are not checked.
		/// </summary>
		private static AMProgress NoProgress => new AMProgress(null);

		/// <summary>
		/// The false argument exports without media.
		/// </summary>
		private Task Export() => manager.ExportAMData(collection, archive, CancellationToken.None, false, NoProgress);

		private static void AssertPackageWhole(Package stored, BraviDor.Data.Environment environment)
		{
			Assert.Equal("read me", File.ReadAllText(Path.Combine(stored.Path, "Files", "readme.txt")));
			Assert.Equal("/quiet", stored.ActionSets.Single().ActionItems.Single().Variables.Single().Value);
			var port = environment.GetGlobalVariables(stored.Id).Single();
			Assert.Equal(new[] { "80", "8080" }, new[] { port.Value, port.VariableFilters.Single().Value });
			var file = (ImportedFile)stored.PrivateVariables.Single().Value;
			Assert.Equal("msi", File.ReadAllText(file.Path));
			// The file must lie under the checked environment's folder, so an import or copy that
			// kept pointing into the source environment fails here.
			Assert.StartsWith(Path.Combine(TestStore.Central, environment.Id.ToString()), file.Path);
		}

		[Fact]
		public async Task ExportCollection_WritesAnArchiveWhoseManifestListsWhatItHolds()
		{
			var reports = new List<ProgressInfo>();

			await manager.ExportAMData(collection, archive, CancellationToken.None, false, new AMProgress(reports.Add));

			var info = manager.ReadImportManifest(archive);
			Assert.Equal("Editor", info.Packages[package.Id]);
			Assert.Equal("Base", info.Layers[layer.Id]);
			Assert.Equal("Office", info.Collections[collection.Id]);
			Assert.Equal("setup.msi", info.Files[setup.Id]);
			// Export ran with media off, so the manifest says none is included.
			Assert.False(info.IncludesMedia);
			Assert.True(reports.Last().IsDone);
			// Each archived file is reported by its path inside the archive,
			// config/packages/<package id>/Files/...; the last report is the done one.
			Assert.Contains(reports, r => r.Message == $"config/packages/{package.Id}/Files/readme.txt");
		}

		[Fact]
		public async Task ImportCollection_BringsAllItHoldsIntoAnotherEnvironment_WithItsMedia()
		{
			// A media revision is registered, given a file, linked to the package and saved so the
			// export below can include it.
			var media = new MediaInfo { SoftwareName = "Editor" };
			media.Revisions.Add(new MediaRevision(media.Id, 1));
			manager.UpdateMedia(media);
			File.WriteAllText(Path.Combine(manager.GetPackageMediaRevisionPath(media.Revisions[0]), "editor.msi"), "media");
			package.MediaRevision = media.Revisions[0];
			manager.SavePackage(package.Id);
			// The true argument includes media; the media is deleted before the import, so the
			// file checked below can only come from the archive.
			await manager.ExportAMData(collection, archive, CancellationToken.None, true, NoProgress);
			manager.DeleteMedia(media);
			var environmentId = TestStore.NewEnvironmentId();
			var parent = new Collection { Name = "Company" };
			// The target gets a parent collection first; the import attaches the imported
			// collection under it by id.
			new AMUIDataManager(environmentId).AddCollection(parent);

			// Each step uses a new manager for the target environment, so the assertions see what
			// was written to the store rather than one instance's memory.
			await new AMUIDataManager(environmentId).ImportCollection(archive, collection.Id, parent.Id, Ids(layer.Id), Ids(package.Id), Ids(setup.Id), NoProgress, CancellationToken.None, true);

			var environment = new AMUIDataManager(environmentId).Environment;
			Assert.Equal("media", File.ReadAllText(Path.Combine(manager.GetPackageMediaRevisionPath(environment.Packages.Single().MediaRevision), "editor.msi")));
			var stored = environment.Collections.Single(c => c.Id == collection.Id);
			Assert.Equal(parent.Id, stored.ParentId);
			Assert.Equal("Editor", stored.Layers.Single().Layer.Packages.Single().Package.Name);
			AssertPackageWhole(environment.Packages.Single(), environment);
		}

		[Fact]
		public async Task ImportPackageOrLayer_BringsItAlone()
		{
			await Export();
			var packageEnvironmentId = TestStore.NewEnvironmentId();
			var category = new PackageCategory { Name = "Tools" };
			new AMUIDataManager(packageEnvironmentId).AddPackageCategory(category);
			var layerEnvironmentId = TestStore.NewEnvironmentId();

			// Only the package is imported, into a category of the target environment given by id;
			// no layer comes with it.
			await new AMUIDataManager(packageEnvironmentId).ImportPackage(archive, Ids(setup.Id), package.Id.ToString(), category.Id.ToString(), NoProgress, CancellationToken.None, false);
			// Importing the layer brings its listed package along but no collection.
			await new AMUIDataManager(layerEnvironmentId).ImportLayer(archive, Ids(layer.Id), Ids(package.Id), new List<string>(), NoProgress, CancellationToken.None, false);

			var withPackage = new AMUIDataManager(packageEnvironmentId).Environment;
			Assert.Equal("Tools", withPackage.Packages.Single().PackageCategory.Name);
			AssertPackageWhole(withPackage.Packages.Single(), withPackage);
			Assert.Empty(withPackage.Layers);
			var withLayer = new AMUIDataManager(layerEnvironmentId).Environment;
			Assert.Equal("Editor", withLayer.Layers.Single().Packages.Single().Package.Name);
			Assert.Empty(withLayer.Collections);
		}

		[Fact]
		public async Task CopyPackageAndLayer_StoresCopiesWithNewIds()
		{
			var packageCopyId = Guid.NewGuid();
			var layerCopyId = Guid.NewGuid();

			// The package copy is synchronous; the layer copy uses the task variant with progress
			// and cancellation.
			manager.CopyAmObject(package, "Editor copy", packageCopyId);
			await manager.CopyAmObjectTask(layer, "Base copy", layerCopyId, NoProgress, CancellationToken.None);

			var environment = new AMUIDataManager(manager.Environment.Id).Environment;
			var copy = environment.Packages.Single(p => p.Id == packageCopyId);
			Assert.Equal("Editor copy", copy.Name);
			AssertPackageWhole(copy, environment);
			var original = environment.Packages.Single(p => p.Id == package.Id);
			// The copy must have fresh variable ids, its own imported-file path and a new action
			// set id, while AssertPackageWhole shows its content matches.
			Assert.Empty(copy.PrivateVariables.Select(v => v.Id).Intersect(original.PrivateVariables.Select(v => v.Id)));
			Assert.NotEqual(((ImportedFile)original.PrivateVariables.Single().Value).Path, ((ImportedFile)copy.PrivateVariables.Single().Value).Path);
			Assert.NotEqual(original.ActionSets.Single().Id, copy.ActionSets.Single().Id);
			// The layer copy carries the new id and name and still holds a package named Editor.
			Assert.Equal("Editor", environment.Layers.Single(l => l.Id == layerCopyId && l.Name == "Base copy").Packages.Single().Package.Name);
		}

		[Fact]
		public async Task CancelledExport_StopsAndLeavesNoArchive()
		{
			using (var cancellation = new CancellationTokenSource())
			{
				// Cancels on the first progress report, after the export has begun.
				var progress = new AMProgress(p => cancellation.Cancel());

				await Assert.ThrowsAnyAsync<OperationCanceledException>(() => manager.ExportAMData(collection, archive, cancellation.Token, false, progress));
			}

			// No partial archive may remain in the archive's folder.
			Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(archive)));
		}

		[Fact]
		public async Task Refused_AFileThatIsNoArchive_AnUnknownItem_AndAnotherKindOfExport()
		{
			// Plain text and a zip with no manifest are both refused with InvalidDataException.
			File.WriteAllText(archive, "not a zip");
			Assert.Throws<InvalidDataException>(() => manager.ReadImportManifest(archive));
			using (var zip = new Ionic.Zip.ZipFile())
			{
				zip.AddEntry("readme.txt", "no manifest");
				zip.Save(archive);
			}
			Assert.Throws<InvalidDataException>(() => manager.ReadImportManifest(archive));

			await Export();
			var environmentId = TestStore.NewEnvironmentId();
			// An unknown file id makes the layer import throw ArgumentException, and nothing stays
			// behind: the target has no packages.
			await Assert.ThrowsAsync<ArgumentException>(() => new AMUIDataManager(environmentId).ImportLayer(archive, Ids(layer.Id), Ids(package.Id), Ids(Guid.NewGuid()), NoProgress, CancellationToken.None, false));
			Assert.Empty(new AMUIDataManager(environmentId).Environment.Packages);

			// A Computer is not accepted as the object to export.
			await Assert.ThrowsAsync<ArgumentException>(() => manager.ExportAMData(new Computer(), archive, CancellationToken.None, false, NoProgress));
		}
	}
}
