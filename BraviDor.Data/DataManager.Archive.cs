using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using BraviDor.Data.Auditing;
using BraviDor.Data.Threading;
using BraviDor.Data.Types;
using BraviDor.Data.Types.Import;
using Ionic.Zip;
using IOFile = System.IO.File;

namespace BraviDor.Data
{
	/// <summary>
	/// Export archives (zip) of packages, layers and collections, their import, and copies within the
	/// environment. An archive holds Manifest.xml at its root, its items under config/ in the layout of
	/// the environment's config folder, and with media their revisions under Media/{mediaId}.
	/// </summary>
	public partial class DataManager
	{
		private const string ManifestXml = "Manifest.xml";

		/// <summary>
		/// What the archive holds; a file that is not an export archive is refused with an
		/// InvalidDataException.
		/// </summary>
		public ImportInfo ReadImportManifest(string inputPath)
		{
			using (var zip = OpenArchive(inputPath))
			{
				return ReadManifest(zip, inputPath);
			}
		}

		/// <summary>
		/// Imports the package packageIdString of the archive, with its variables, filters, action items
		/// and folder, the listed imported files and, with includeMedia, its media, into the category
		/// packageCategoryId (none when that names no category of the environment). An id that is not in
		/// the archive is refused with an ArgumentException before anything is written.
		/// </summary>
		public Task ImportPackageAsync(string packageArchivePath, List<string> fileList, string packageIdString, string packageCategoryId, AMProgress progress, CancellationToken cancellationToken, bool includeMedia)
		{
			return Task.Run(() =>
			{
				var packageId = ImportArchive(packageArchivePath, new List<string> { packageIdString }, new List<string>(), new List<string>(), fileList, progress, cancellationToken, includeMedia).Single();
				Guid.TryParse(packageCategoryId, out var categoryId);
				Environment.Packages.First(p => p.Id == packageId).PackageCategory = Environment.PackageCategories.FirstOrDefault(c => c.Id == categoryId);
				EditPackage(packageId);
				progress.Report("Done", true);
			}, cancellationToken);
		}

		/// <summary>
		/// Imports the listed layers, packages and imported files of the archive (see ImportPackageAsync);
		/// a package keeps its category when the environment has it.
		/// </summary>
		public Task ImportLayersAsync(string archivePath, List<string> layerList, List<string> packageList, List<string> fileList, AMProgress progress, CancellationToken cancellationToken, bool includeMedia)
		{
			return Task.Run(() =>
			{
				ImportArchive(archivePath, packageList, layerList, new List<string>(), fileList, progress, cancellationToken, includeMedia);
				progress.Report("Done", true);
			}, cancellationToken);
		}

		/// <summary>
		/// Imports the collection collectionId of the archive, with its overrides, under the collection
		/// parentCollectionId (a root collection when that names none), and the listed layers, packages
		/// and imported files (see ImportLayersAsync).
		/// </summary>
		public Task ImportCollectionAsync(string archivePath, Guid collectionId, Guid parentCollectionId, List<string> layerList, List<string> packageList, List<string> fileList, AMProgress progress, CancellationToken cancellationToken, bool includeMedia)
		{
			return Task.Run(() =>
			{
				ImportArchive(archivePath, packageList, layerList, new List<string> { collectionId.ToString() }, fileList, progress, cancellationToken, includeMedia);
				Environment.Collections.First(c => c.Id == collectionId).Parent = Environment.Collections.FirstOrDefault(c => c.Id == parentCollectionId);
				EditCollection(collectionId);
				progress.Report("Done", true);
			}, cancellationToken);
		}

		/// <summary>
		/// Writes one archive of a Package, a Layer or a Collection (anything else is refused with an
		/// ArgumentException) with all it holds as stored: a collection's layers and packages, a layer's
		/// packages, each package's folder (Package.xml, private variables, Files, AI with the action
		/// sets, icon), global variables and filters, the configuration categories and imported files
		/// of the variables, the collection's filters, and with includeMedia the packages' media
		/// revisions. Each entry written is reported; a cancelled token stops the export with an
		/// OperationCanceledException and leaves no archive.
		/// </summary>
		public void ExportData(object exportItem, string outputPath, CancellationToken token, bool includeMedia, AMProgress handler)
		{
			var collections = new List<Collection>();
			var layers = new List<Layer>();
			var packageIds = new List<Guid>();
			switch (exportItem)
			{
				case Collection collection:
					collections.Add(collection);
					layers.AddRange(collection.Layers.Select(l => l.Layer).Where(l => l != null));
					packageIds.AddRange(collection.Packages.Where(p => p.Package != null).Select(p => p.Package.Id));
					break;
				case Layer layer:
					layers.Add(layer);
					break;
				case Package package:
					packageIds.Add(package.Id);
					break;
				default:
					throw new ArgumentException("Only a package, a layer or a collection can be exported", nameof(exportItem));
			}
			packageIds.AddRange(layers.SelectMany(l => l.Packages).Where(p => p.Package != null).Select(p => p.Package.Id));
			var packages = Environment.Packages.Where(p => packageIds.Contains(p.Id)).ToList();
			var globals = Environment.Variables.Where(v => packageIds.Contains(v.ParentId)).ToList();
			var variables = globals.Concat(packages.SelectMany(PackageVariables)).Concat(collections.SelectMany(c => c.OverriddenVariables)).ToList();
			var files = new Dictionary<Guid, string>();
			foreach (var variable in variables)
			{
				foreach (var value in variable.VariableFilters.Select(f => f.Value).Concat(new[] { variable.Value }))
				{
					if (value is ImportedFile file) files[file.Id] = Path.GetFileName(file.Path);
					if (value is ImportedFolder folder) files[folder.Id] = variable.Name;
				}
			}

			using (var zip = new ZipFile())
			{
				zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
				zip.ParallelDeflateThreshold = -1;
				foreach (var package in packages)
				{
					AddFolder(zip, PackagePath(package.Id), $"config/packages/{package.Id}");
					AddFolder(zip, FiltersFolder(package.Id), $"config/filters/{package.Id}");
				}
				globals.ForEach(v => AddFile(zip, Path.Combine(ConfigFolder("variables"), $"{v.Id}.xml"), "config/variables"));
				layers.ForEach(l => AddFile(zip, Path.Combine(ConfigFolder("layers"), $"{l.Id}.xml"), "config/layers"));
				foreach (var collection in collections)
				{
					AddFile(zip, Path.Combine(ConfigFolder("collections"), $"{collection.Id}.xml"), "config/collections");
					AddFolder(zip, FiltersFolder(collection.Id), $"config/filters/{collection.Id}");
				}
				foreach (var category in variables.Select(v => v.ConfigurationCategory).Where(c => c != null))
				{
					AddFile(zip, Path.Combine(ConfigFolder("configurationcategories"), $"{category.Id}.xml"), "config/configurationcategories");
				}
				files.Keys.ToList().ForEach(id => AddFolder(zip, ImportedPath(id), $"config/files/{id}"));
				if (includeMedia)
				{
					foreach (var revision in packages.Select(p => p.MediaRevision).Where(r => r != null).GroupBy(r => new { r.MediaId, r.Revision }).Select(g => g.First()))
					{
						AddFile(zip, Path.Combine(MediaPathResolver.GetImportedMediaDirectoryPath(revision.MediaId), MediaXml), $"Media/{revision.MediaId}");
						AddFolder(zip, GetPackageMediaRevisionPath(revision), $"Media/{revision.MediaId}/{revision.Revision}");
					}
				}
				var manifest = new XElement("Manifest",
					new XAttribute("IncludesMedia", includeMedia),
					packages.Select(p => ManifestItem("Package", p.Id, p.Name)),
					layers.Select(l => ManifestItem("Layer", l.Id, l.Name)),
					collections.Select(c => ManifestItem("Collection", c.Id, c.Name)),
					files.Select(f => ManifestItem("File", f.Key, f.Value)));
				zip.AddEntry(ManifestXml, (name, stream) => manifest.Save(stream));
				zip.SaveProgress += (sender, e) =>
				{
					if (e.EventType != ZipProgressEventType.Saving_BeforeWriteEntry) return;
					token.ThrowIfCancellationRequested();
					handler.CurrentCount = e.EntriesSaved;
					handler.TotalCount = e.EntriesTotal;
					handler.Report(e.CurrentEntry.FileName);
				};
				zip.Save(outputPath);
			}
			handler.Report("Done", true);
		}

		/// <summary>
		/// Copies a package, layer or collection of the environment as a new one named nameOfCopy with
		/// the id idOfCopy, and records the copy. A package copy gets a copy of the package folder, its
		/// global and private variables and action sets and items with new ids under the new package,
		/// their filters, and its own copies of the imported files they hold; parameters may hold the
		/// PackageCategory of the copy (null for none), otherwise it is the original's. A layer copy holds
		/// the same packages; a collection copy has the same parent, layers, packages and overrides.
		/// Layers and collections take no parameters.
		/// </summary>
		public void CopyAmObject(IAMObject amObject, string nameOfCopy, Guid idOfCopy, params object[] parameters)
		{
			CopyObject(amObject, nameOfCopy, idOfCopy, new AMProgress(null), CancellationToken.None, parameters);
		}

		/// <summary>
		/// CopyAmObject on a pool thread. A package copy reports each file of its folder copied; a
		/// cancelled token stops it with an OperationCanceledException and leaves no copy.
		/// </summary>
		public Task CopyAmObjectTask(IAMObject amObject, string nameOfCopy, Guid idOfCopy, AMProgress amProgress, CancellationToken cancellationToken, params object[] parameters)
		{
			return Task.Run(() => CopyObject(amObject, nameOfCopy, idOfCopy, amProgress, cancellationToken, parameters), cancellationToken);
		}

		private void CopyObject(IAMObject amObject, string nameOfCopy, Guid idOfCopy, AMProgress progress, CancellationToken token, object[] parameters)
		{
			switch (amObject)
			{
				case Package package:
					var packageCopy = new Package
					{
						Id = idOfCopy,
						Name = nameOfCopy,
						Description = package.Description,
						PackageCategory = parameters.Length > 0 ? parameters[0] as PackageCategory : package.PackageCategory,
						MediaRevision = (MediaRevision)ObjectCloner.Clone(package.MediaRevision)
					};
					CopyPackage(Environment.Packages.First(p => p.Id == package.Id), packageCopy, progress, token);
					break;
				case Layer layer:
					var layerCopy = new Layer { Id = idOfCopy, Name = nameOfCopy };
					layerCopy.Packages.AddRange(layer.Packages.Select(p => new LayerPackage(p.Package, p.OrderNumber)));
					InsertLayer(layerCopy, ChangeType.Copy);
					break;
				case Collection collection:
					var collectionCopy = new Collection { Id = idOfCopy, Name = nameOfCopy, Parent = collection.Parent };
					collectionCopy.Layers.AddRange(collection.Layers.Select(l => new CollectionLayer(l.Layer, l.ProcessOrderNumber)));
					collectionCopy.Packages.AddRange(collection.Packages.Select(p => new CollectionPackage(p.Package)));
					collectionCopy.OverriddenVariables.AddRange(collection.OverriddenVariables.Select(v => CopyVariable(v, v.Id, v.ParentId)));
					InsertCollection(collectionCopy, ChangeType.Copy);
					break;
				default:
					throw new ArgumentException("Only a package, a layer or a collection can be copied", nameof(amObject));
			}
			progress.Report("Done", true);
		}

		private void CopyPackage(Package source, Package copy, AMProgress progress, CancellationToken token)
		{
			try
			{
				CopyTree(PackagePath(source.Id), PackagePath(copy.Id), progress, token);
			}
			catch (OperationCanceledException)
			{
				DeleteFolder(PackagePath(copy.Id));
				throw;
			}
			copy.PrivateVariables.AddRange(source.PrivateVariables.Select(v => CopyVariable(v, Guid.NewGuid(), copy.Id)));
			foreach (var set in source.ActionSets)
			{
				var setCopy = new ActionSet { Name = set.Name, ParentId = copy.Id };
				foreach (var item in set.ActionItems)
				{
					var itemCopy = new ActionItem { ActionSetId = setCopy.Id, Name = item.Name };
					itemCopy.Variables.AddRange(item.Variables.Select(v => CopyVariable(v, Guid.NewGuid(), copy.Id)));
					var itemFolder = Path.Combine(ActionItemsFolder(copy.Id), item.Id.ToString());
					if (Directory.Exists(itemFolder)) Directory.Move(itemFolder, Path.Combine(ActionItemsFolder(copy.Id), itemCopy.Id.ToString()));
					setCopy.ActionItems.Add(itemCopy);
				}
				copy.ActionSets.Add(setCopy);
			}
			InsertPackage(copy, ChangeType.Copy);
			EditActionItems(copy.Id);
			SaveFilters(copy.Id, copy.PrivateVariables);
			Environment.GetGlobalVariables(source.Id).ForEach(v => AddVariable(CopyVariable(v, Guid.NewGuid(), copy.Id)));
		}

		/// <summary>
		/// A copy of the variable with the id and parent, new filter ids, and copies of the imported files
		/// and folders that it and its filters hold.
		/// </summary>
		private T CopyVariable<T>(T variable, Guid id, Guid parentId) where T : Variable
		{
			var copy = (T)ObjectCloner.Clone(variable);
			copy.Id = id;
			copy.ParentId = parentId;
			copy.ConfigurationCategory = variable.ConfigurationCategory;
			copy.Value = CopyImported(copy.Value, parentId);
			copy.VariableFilters.ForEach(f =>
			{
				f.Id = Guid.NewGuid();
				f.Value = CopyImported(f.Value, parentId);
			});
			return copy;
		}

		private object CopyImported(object value, Guid packageId)
		{
			switch (value)
			{
				case ImportedFile file:
					return ImportFile(file.Path, file.ExtensionFilter, packageId);
				case ImportedFolder folder:
					return ImportFolder(folder.Path, packageId);
				default:
					return value;
			}
		}

		/// <summary>
		/// The private variables of the package and the variables of its action items.
		/// </summary>
		private static IEnumerable<Variable> PackageVariables(Package package)
		{
			return package.PrivateVariables.Concat(package.ActionSets.SelectMany(s => s.ActionItems).SelectMany(i => i.Variables));
		}

		/// <summary>
		/// Extracts the chosen items of the archive into the environment (with the global variables of the
		/// packages, the configuration categories of the archive and, with includeMedia, the media of the
		/// packages), reads the environment again, points the values that hold the imported files at
		/// their new place, and records the import. Each entry extracted is reported; the token stops the
		/// extraction. Gives the ids of the packages.
		/// </summary>
		private List<Guid> ImportArchive(string archivePath, List<string> packageList, List<string> layerList, List<string> collectionList, List<string> fileList, AMProgress progress, CancellationToken token, bool includeMedia)
		{
			List<Guid> packages, layers, collections, files;
			using (var zip = OpenArchive(archivePath))
			{
				var info = ReadManifest(zip, archivePath);
				packages = ChosenIds(packageList, info.Packages, "package");
				layers = ChosenIds(layerList, info.Layers, "layer");
				collections = ChosenIds(collectionList, info.Collections, "collection");
				files = ChosenIds(fileList, info.Files, "file");
				var prefixes = packages.Select(id => $"config/packages/{id}/")
					.Concat(packages.Concat(collections).Select(id => $"config/filters/{id}/"))
					.Concat(layers.Select(id => $"config/layers/{id}.xml"))
					.Concat(collections.Select(id => $"config/collections/{id}.xml"))
					.Concat(files.Select(id => $"config/files/{id}/"))
					.Concat(new[] { "config/configurationcategories/" })
					.Concat(includeMedia ? packages.Select(id => $"Media/{ReadGuid(LoadEntry(zip[$"config/packages/{id}/Package.xml"]), "MediaId")}/") : Enumerable.Empty<string>())
					.ToList();
				var entries = zip.Entries.Where(e => prefixes.Any(p => e.FileName.StartsWith(p, StringComparison.OrdinalIgnoreCase))
					|| !e.IsDirectory && e.FileName.StartsWith("config/variables/") && packages.Contains(ReadGuid(LoadEntry(e), "ParentId"))).ToList();
				progress.CurrentCount = 0;
				progress.TotalCount = entries.Count;
				foreach (var entry in entries)
				{
					token.ThrowIfCancellationRequested();
					if (entry.FileName.StartsWith("Media/"))
					{
						entry.FileName = entry.FileName.Substring("Media/".Length);
						entry.Extract(MediaPathResolver.MediaPath, ExtractExistingFileAction.OverwriteSilently);
					}
					else
					{
						entry.Extract(Path.Combine(AMFileShare, EnvironmentId.ToString()), ExtractExistingFileAction.OverwriteSilently);
					}
					progress.CurrentCount++;
					progress.Report(entry.FileName);
				}
			}

			ReadEnvironment(EnvironmentId, true);
			foreach (var package in Environment.Packages.Where(p => packages.Contains(p.Id)))
			{
				var globals = Environment.GetGlobalVariables(package.Id);
				Relocate(globals.Concat(PackageVariables(package)), files);
				globals.ForEach(EditVariable);
				SaveFilters(package.Id, globals);
				EditPackage(package.Id);
				SaveFilters(package.Id, package.PrivateVariables);
				EditActionItems(package.Id);
				AddAuditingRecord(package.Id, package.Name, nameof(Package), ChangeType.Import);
			}
			foreach (var layer in Environment.Layers.Where(l => layers.Contains(l.Id)))
			{
				AddAuditingRecord(layer.Id, layer.Name, nameof(Layer), ChangeType.Import);
			}
			foreach (var collection in Environment.Collections.Where(c => collections.Contains(c.Id)))
			{
				Relocate(collection.OverriddenVariables, files);
				EditCollection(collection.Id);
				AddAuditingRecord(collection.Id, collection.Name, nameof(Collection), ChangeType.Import);
			}
			return packages;
		}

		/// <summary>
		/// Points the ImportedFile and ImportedFolder values of the variables and their filters that are
		/// among the files at the files' place in this environment.
		/// </summary>
		private void Relocate(IEnumerable<Variable> variables, List<Guid> files)
		{
			foreach (var value in variables.SelectMany(v => v.VariableFilters.Select(f => f.Value).Concat(new[] { v.Value })))
			{
				if (value is ImportedFile file && files.Contains(file.Id)) file.Path = Path.Combine(ImportedPath(file.Id), Path.GetFileName(file.Path));
				if (value is ImportedFolder folder && files.Contains(folder.Id)) folder.Path = ImportedPath(folder.Id);
			}
		}

		private static List<Guid> ChosenIds(List<string> list, Dictionary<Guid, string> inArchive, string kind)
		{
			var ids = new List<Guid>();
			foreach (var item in list)
			{
				if (!Guid.TryParse(item, out var id) || !inArchive.ContainsKey(id))
				{
					throw new ArgumentException($"The {kind} {item} is not in the archive");
				}
				ids.Add(id);
			}
			return ids;
		}

		private static ZipFile OpenArchive(string path)
		{
			try
			{
				return ZipFile.Read(path);
			}
			catch (ZipException)
			{
				throw NotAnArchive(path);
			}
		}

		private static ImportInfo ReadManifest(ZipFile zip, string path)
		{
			if (!zip.ContainsEntry(ManifestXml)) throw NotAnArchive(path);
			var manifest = LoadEntry(zip[ManifestXml]);
			var info = new ImportInfo { IncludesMedia = (bool?)manifest.Attribute("IncludesMedia") ?? false };
			manifest.Elements("Package").ToList().ForEach(e => info.Packages[ReadGuid(e, "Id")] = (string)e.Attribute("Name"));
			manifest.Elements("Layer").ToList().ForEach(e => info.Layers[ReadGuid(e, "Id")] = (string)e.Attribute("Name"));
			manifest.Elements("Collection").ToList().ForEach(e => info.Collections[ReadGuid(e, "Id")] = (string)e.Attribute("Name"));
			manifest.Elements("File").ToList().ForEach(e => info.Files[ReadGuid(e, "Id")] = (string)e.Attribute("Name"));
			return info;
		}

		private static InvalidDataException NotAnArchive(string path) => new InvalidDataException($"{path} is not an export archive");

		private static XElement ManifestItem(string name, Guid id, string itemName) => new XElement(name, new XAttribute("Id", id), new XAttribute("Name", itemName ?? string.Empty));

		private static XElement LoadEntry(ZipEntry entry)
		{
			using (var stream = entry.OpenReader())
			{
				return XElement.Load(stream);
			}
		}

		private static void AddFile(ZipFile zip, string path, string folderInArchive)
		{
			if (IOFile.Exists(path) && !zip.ContainsEntry($"{folderInArchive}/{Path.GetFileName(path)}")) zip.AddFile(path, folderInArchive);
		}

		private static void AddFolder(ZipFile zip, string folder, string folderInArchive)
		{
			if (Directory.Exists(folder)) zip.AddDirectory(folder, folderInArchive);
		}
	}
}
