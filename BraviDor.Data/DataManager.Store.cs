/*
 * Loads an environment from one XML file per object under its config folders into the in-memory
 * Environment, and writes each object back to its own file as it changes. Reading runs in
 * dependency order (categories, packages, layers, collections) so each step can turn stored Ids
 * into objects that are already loaded. Add methods append to the in-memory list and then
 * serialize. Insert methods replace by Id and re-point references to the environment's instances.
 * Delete methods remove the object from memory and disk, then rewrite every object that referred
 * to it, and auditing records go one file each into config\auditing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BraviDor.Data.Auditing;

namespace BraviDor.Data
{
	public partial class DataManager
	{
		#region Environment

		/// <summary>
		/// Opens the registry's default environment.
		/// </summary>
		public void ReadEnvironment()
		{
			ReadEnvironment(ParseEnvironmentId(Registry.GetAMEnvironment()), true);
		}

		/// <summary>
		/// Opens the environment with the given id and reads all of it into the same Environment object.
		/// </summary>
		public void ReadEnvironment(Guid id, bool readAll)
		{
			// Environment.Id is set before ReadEnvironmentFile, which falls back to the id as the
			// name when the file or its Name attribute is missing.
			EnvironmentId = id;
			Environment.Id = id;
			ReadEnvironmentFile(Environment, LoadFile(Path.Combine(ConfigPath, "Environment.xml")));

			// Each list is cleared and refilled rather than replaced, so reading again swaps the
			// contents while callers holding the list keep seeing it.
			Environment.ConfigurationCategories.Clear();
			Environment.ConfigurationCategories.AddRange(LoadAll(ConfigFolder("configurationcategories")).Select(e => new ConfigurationCategory { Id = ReadGuid(e, "Id"), Name = (string)e.Attribute("Name") }));
			// The order matters: packages look up categories, layers look up packages, and
			// collections look up layers and packages. A lookup that misses gives null, and layers
			// and collections then drop the reference without any error.
			ReadPackageCategories();
			ReadPackages();
			ReadLayers();
			ReadCollections();

			Environment.Computers.Clear();
			Environment.Computers.AddRange(LoadAll(ConfigFolder("computers")).Select(e => new Computer { Id = ReadGuid(e, "Id"), Name = (string)e.Attribute("Name"), CollectionId = ReadGuid(e, "CollectionId") }));
			Environment.Plugins.Clear();
			Environment.Plugins.AddRange(LoadAll(ConfigFolder("plugins")).Select(e => new Plugin { Id = ReadGuid(e, "Id"), Name = (string)e.Attribute("Name") }));
			Environment.UserTargetedLayers.Clear();
			Environment.UserTargetedLayers.AddRange(LoadAll(ConfigFolder("usertargetedlayers")).Select(e => new UserTargetedLayer { Id = ReadGuid(e, "Id"), Name = (string)e.Attribute("Name") }));
			ReadGlobalVariables();
		}

		/// <summary>
		/// Takes the name and type from the environment's Environment.xml; without one the name is the
		/// id and the type the first stage.
		/// </summary>
		internal static void ReadEnvironmentFile(Environment environment, XElement element)
		{
			environment.Name = (string)element?.Attribute("Name") ?? environment.Id.ToString();
			// Enum.TryParse on a null string returns false. So a missing or unknown Type, such as
			// "Foo", gives default(EnvironmentType), while a numeric string such as "1" still
			// parses.
			environment.Type = Enum.TryParse((string)element?.Attribute("Type"), out EnvironmentType type) ? type : default(EnvironmentType);
		}

		private void ReadPackageCategories()
		{
			// The elements are materialised so that categories[i] and elements[i] describe the
			// same category in the parent pass below.
			var elements = LoadAll(ConfigFolder("categories")).ToList();
			var categories = elements.Select(e => new PackageCategory { Id = ReadGuid(e, "Id"), Name = (string)e.Attribute("Name") }).ToList();
			// Parents are linked in a second pass, once every category exists, so a child may come
			// before its parent in file order. A ParentId of Guid.Empty or an unknown Id leaves
			// Parent null, making the category a root.
			for (var i = 0; i < categories.Count; i++)
			{
				var parentId = ReadGuid(elements[i], "ParentId");
				categories[i].Parent = categories.FirstOrDefault(c => c.Id == parentId && parentId != Guid.Empty);
			}
			Environment.PackageCategories.Clear();
			Environment.PackageCategories.AddRange(categories);
		}

		private void ReadPackages()
		{
			Environment.Packages.Clear();
			var folder = ConfigFolder("packages");
			// Without a packages folder the list stays empty, and no private variables or action
			// items are read.
			if (!Directory.Exists(folder)) return;
			// Each subfolder is one package, read in path order for a stable list. A subfolder
			// whose Package.xml yields no element is skipped.
			foreach (var e in Directory.GetDirectories(folder).OrderBy(d => d).Select(d => LoadFile(Path.Combine(d, "Package.xml"))).Where(e => e != null))
			{
				var id = ReadGuid(e, "Id");
				var categoryId = ReadGuid(e, "CategoryId");
				var package = new Package
				{
					Id = id,
					Name = (string)e.Attribute("Name"),
					Description = (string)e.Attribute("Description"),
					Path = PackagePath(id),
					PackageCategory = Environment.PackageCategories.FirstOrDefault(c => c.Id == categoryId)
				};
				var mediaId = ReadGuid(e, "MediaId");
				// An empty MediaId means no media; a missing MediaRevision attribute reads as
				// revision 0.
				if (mediaId != Guid.Empty)
				{
					package.MediaRevision = new MediaRevision(mediaId, (int?)e.Attribute("MediaRevision") ?? 0);
				}
				Environment.Packages.Add(package);
				// Both reads look the package up in Environment.Packages (ReadPrivateVariables
				// with First), so they must run after the Add above or they would throw or read
				// nothing.
				ReadPrivateVariables(id);
				ReadActionItems(id);
			}
		}

		private void ReadLayers()
		{
			Environment.Layers.Clear();
			foreach (var e in LoadAll(ConfigFolder("layers")))
			{
				var layer = new Layer { Id = ReadGuid(e, "Id"), Name = (string)e.Attribute("Name") };
				// Entries naming a package that is not loaded are dropped. A missing Order counts
				// as 0, and OrderBy is stable, so Orders 2, none, 1 come out as none, 1, 2.
				layer.Packages.AddRange(e.Elements("Package")
					.Select(p => new LayerPackage(Environment.Packages.FirstOrDefault(pk => pk.Id == ReadGuid(p, "Id")), (int?)p.Attribute("Order") ?? 0))
					.Where(p => p.Package != null)
					.OrderBy(p => p.OrderNumber));
				Environment.Layers.Add(layer);
			}
		}

		private void ReadCollections()
		{
			Environment.Collections.Clear();
			// The list was cleared above, so elements[i] and Environment.Collections[i] stay
			// aligned for the parent pass.
			var elements = LoadAll(ConfigFolder("collections")).ToList();
			foreach (var e in elements)
			{
				var collection = new Collection { Id = ReadGuid(e, "Id"), Name = (string)e.Attribute("Name") };
				collection.Layers.AddRange(e.Elements("Layer")
					.Select(l => new CollectionLayer(Environment.Layers.FirstOrDefault(la => la.Id == ReadGuid(l, "Id")), (int?)l.Attribute("Order") ?? 0))
					.Where(l => l.Layer != null)
					.OrderBy(l => l.ProcessOrderNumber));
				collection.Packages.AddRange(e.Elements("Package")
					.Select(p => Environment.Packages.FirstOrDefault(pk => pk.Id == ReadGuid(p, "Id")))
					.Where(p => p != null)
					.Select(p => new CollectionPackage(p)));
				foreach (var o in e.Elements("Variable"))
				{
					var overridden = VariableFromXml<OverriddenVariable>(o);
					// Overrides are tagged with their collection, as EditCollection does before
					// writing, so FindVariable-style lookups by component find them.
					overridden.ScopeElementId = collection.Id;
					collection.OverriddenVariables.Add(overridden);
				}
				// Filters are attached only after all overrides are in the list.
				AttachFilters(collection.Id, collection.OverriddenVariables);
				Environment.Collections.Add(collection);
			}
			// This second pass lets a child collection precede its parent in file order. An empty
			// or unknown ParentId makes it a root.
			for (var i = 0; i < elements.Count; i++)
			{
				var parentId = ReadGuid(elements[i], "ParentId");
				Environment.Collections[i].Parent = Environment.Collections.FirstOrDefault(c => c.Id == parentId && parentId != Guid.Empty);
			}
		}

		/// <summary>
		/// Creates the folders of the environment that are missing.
		/// </summary>
		public void CheckFilesStructure()
		{
			// Directory.CreateDirectory does nothing for a folder that exists, so this can run on
			// every start.
			foreach (var folder in new[] { "packages", "categories", "configurationcategories", "layers", "collections", "computers", "plugins", "usertargetedlayers", "variables", "filters", "files", "actions", "auditing" })
			{
				Directory.CreateDirectory(ConfigFolder(folder));
			}
			// Monitoring and logging live under the file share per environment Id, not under the
			// config folders.
			Directory.CreateDirectory(Path.Combine(AMFileShare, EnvironmentId.ToString(), "monitoring", "systems"));
			Directory.CreateDirectory(Path.Combine(AMFileShare, EnvironmentId.ToString(), "logging", "systems"));
		}

		#endregion

		#region Layers

		/// <summary>
		/// A layer name must not be empty. A new layer (newLayerOrEdit true) may not take a name that a
		/// layer has; an edited layer, which already holds its new name, may share it with no other.
		/// </summary>
		public bool ValidateLayerName(string layerName, bool newLayerOrEdit)
		{
			if (string.IsNullOrWhiteSpace(layerName)) return false;
			// Names compare without case. With a layer "Base", a new "base" counts 1 and fails. An
			// edited layer already holds its name, so a count of 1 is itself, while 2 means
			// another layer has it.
			var count = Environment.Layers.Count(l => string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));
			return newLayerOrEdit ? count == 0 : count <= 1;
		}

		/// <summary>
		/// Writes the layer as it stands in the environment; saveReferences also writes the packages
		/// that it holds.
		/// </summary>
		public void EditLayer(Guid layerId, bool saveReferences)
		{
			var layer = Environment.Layers.First(l => l.Id == layerId);
			if (saveReferences)
			{
				// Only packages still in Environment.Packages are rewritten, since EditPackage
				// finds them with First and would throw otherwise.
				layer.Packages.Where(p => p.Package != null && Environment.Packages.Contains(p.Package)).ToList().ForEach(p => EditPackage(p.Package.Id));
			}
			// The layer file stores only package Ids and Orders; ReadLayers resolves them back to
			// the loaded packages.
			SaveFile(ConfigFolder("layers"), $"{layerId}.xml", new XElement("Layer",
				new XAttribute("Id", layer.Id),
				new XAttribute("Name", layer.Name ?? string.Empty),
				layer.Packages.Where(p => p.Package != null).Select(p => new XElement("Package", new XAttribute("Id", p.Package.Id), new XAttribute("Order", p.OrderNumber)))));
		}

		public void AddLayer(Layer layer)
		{
			Environment.Layers.Add(layer);
			// There is no Id check here, unlike InsertLayer; EditLayer writes the first layer
			// found with the Id.
			EditLayer(layer.Id, false);
		}

		/// <summary>
		/// Adds the layer, or replaces the stored one with the same Id; its packages must be in the
		/// environment.
		/// </summary>
		public void InsertLayer(Layer layer)
		{
			// Replace keeps the old position in the list, so ordering in the environment does not
			// change on an update.
			Replace(Environment.Layers, layer, l => l.Id == layer.Id);
			foreach (var layerPackage in layer.Packages)
			{
				// Each package is swapped for the environment's instance with the same Id, so
				// later package edits show through the layer. An unknown package keeps its own
				// object.
				layerPackage.Package = Environment.Packages.FirstOrDefault(p => p.Id == layerPackage.Package?.Id) ?? layerPackage.Package;
			}
			EditLayer(layer.Id, false);
		}

		public void InsertLayer(Layer layer, ChangeType changeType)
		{
			InsertLayer(layer);
			// The audit record is written only after the layer file, so a failed write leaves no
			// record.
			AddAuditingRecord(layer.Id, layer.Name, nameof(Layer), changeType);
		}

		/// <summary>
		/// Deletes the layer and takes it out of the collections that hold it.
		/// </summary>
		public void DeleteLayer(Guid layerId)
		{
			Environment.Layers.RemoveAll(l => l.Id == layerId);
			DeleteFile(ConfigFolder("layers"), $"{layerId}.xml");
			// RemoveAll runs inside the filter, taking the layer out of every collection as it is
			// tested. ToList makes the whole pass run before any file is saved, and only
			// collections that lost a layer are rewritten.
			foreach (var collection in Environment.Collections.Where(c => c.Layers.RemoveAll(l => l.Layer?.Id == layerId) > 0).ToList())
			{
				EditCollection(collection.Id);
			}
		}

		#endregion

		#region Collections

		/// <summary>
		/// True when a collection other than the given one has the name.
		/// </summary>
		public bool CheckForExistingCollectionName(string collectionName, Collection collection)
		{
			// With a null collection the Guid? comparison is always unequal, so any collection
			// with the name counts as taken.
			return Environment.Collections.Any(c => c.Id != collection?.Id && string.Equals(c.Name, collectionName, StringComparison.OrdinalIgnoreCase));
		}

		public bool ParentCollectionWithIdExists(Guid collectionId) => Environment.Collections.Any(c => c.Id == collectionId);

		/// <summary>
		/// Writes the collection with its parent, layers, packages and overrides (and their filters).
		/// </summary>
		public void EditCollection(Guid collectionId)
		{
			var collection = Environment.Collections.First(c => c.Id == collectionId);
			// Overrides are retagged with this collection before writing, so an override moved
			// here from elsewhere is stored under the right scope.
			collection.OverriddenVariables.ForEach(v => v.ScopeElementId = collection.Id);
			SaveFile(ConfigFolder("collections"), $"{collectionId}.xml", new XElement("Collection",
				new XAttribute("Id", collection.Id),
				new XAttribute("Name", collection.Name ?? string.Empty),
				new XAttribute("ParentId", collection.ParentId),
				collection.Layers.Where(l => l.Layer != null).Select(l => new XElement("Layer", new XAttribute("Id", l.Layer.Id), new XAttribute("Order", l.ProcessOrderNumber))),
				collection.Packages.Where(p => p.Package != null).Select(p => new XElement("Package", new XAttribute("Id", p.Package.Id))),
				collection.OverriddenVariables.Select(VariableToXml)));
			// Override filters are stored under the collection's Id in the filters folder, which
			// DeleteCollection removes as a whole.
			SaveFilters(collection.Id, collection.OverriddenVariables);
		}

		public void AddCollection(Collection collection)
		{
			Environment.Collections.Add(collection);
			EditCollection(collection.Id);
		}

		/// <summary>
		/// Adds the collection, or replaces the stored one with the same Id; its parent, layers and
		/// packages are taken from the environment.
		/// </summary>
		public void InsertCollection(Collection collection)
		{
			Replace(Environment.Collections, collection, c => c.Id == collection.Id);
			if (collection.Parent != null)
			{
				collection.Parent = Environment.Collections.FirstOrDefault(c => c.Id == collection.Parent.Id) ?? collection.Parent;
			}
			// Children still point at the replaced instance, so they are re-pointed to the new
			// one; their files need no rewrite because ParentId is unchanged.
			foreach (var child in Environment.Collections.Where(c => c.ParentId == collection.Id))
			{
				child.Parent = collection;
			}
			// Layers and packages are swapped for the environment's instances by Id; unknown ones
			// keep their own objects.
			collection.Layers.ForEach(l => l.Layer = Environment.Layers.FirstOrDefault(la => la.Id == l.Layer?.Id) ?? l.Layer);
			collection.Packages.ForEach(p => p.Package = Environment.Packages.FirstOrDefault(pk => pk.Id == p.Package?.Id) ?? p.Package);
			EditCollection(collection.Id);
		}

		public void InsertCollection(Collection collection, ChangeType changeType)
		{
			InsertCollection(collection);
			AddAuditingRecord(collection.Id, collection.Name, nameof(Collection), changeType);
		}

		/// <summary>
		/// Deletes the collection; its child collections become roots and its computers leave it.
		/// </summary>
		public void DeleteCollection(Guid collectionId)
		{
			Environment.Collections.RemoveAll(c => c.Id == collectionId);
			DeleteFile(ConfigFolder("collections"), $"{collectionId}.xml");
			// The collection's override filters go with it.
			DeleteFolder(Path.Combine(ConfigFolder("filters"), collectionId.ToString()));
			// ToList copies the children first, because EditCollection is called while the list is
			// being walked.
			foreach (var child in Environment.Collections.Where(c => c.ParentId == collectionId).ToList())
			{
				child.Parent = null;
				EditCollection(child.Id);
			}
			foreach (var computer in Environment.Computers.Where(c => c.CollectionId == collectionId).ToList())
			{
				// Computers of the deleted collection get an empty CollectionId and are rewritten,
				// so none keeps pointing at a missing collection.
				computer.CollectionId = Guid.Empty;
				EditComputer(computer.Id);
			}
		}

		#endregion

		#region Categories

		public void EditConfigurationCategory(Guid categoryId)
		{
			var category = Environment.ConfigurationCategories.First(c => c.Id == categoryId);
			SaveFile(ConfigFolder("configurationcategories"), $"{categoryId}.xml", new XElement("ConfigurationCategory", new XAttribute("Id", category.Id), new XAttribute("Name", category.Name ?? string.Empty)));
		}

		public void DeleteConfigurationCategory(Guid categoryId)
		{
			Environment.ConfigurationCategories.RemoveAll(c => c.Id == categoryId);
			DeleteFile(ConfigFolder("configurationcategories"), $"{categoryId}.xml");
		}

		public void EditPackageCategory(Guid categoryId)
		{
			var category = Environment.PackageCategories.First(c => c.Id == categoryId);
			SaveFile(ConfigFolder("categories"), $"{categoryId}.xml", new XElement("PackageCategory", new XAttribute("Id", category.Id), new XAttribute("Name", category.Name ?? string.Empty), new XAttribute("ParentId", category.ParentId)));
		}

		public void AddPackageCategory(PackageCategory packageCategory)
		{
			Environment.PackageCategories.Add(packageCategory);
			EditPackageCategory(packageCategory.Id);
		}

		/// <summary>
		/// Adds the category, or replaces the stored one with the same Id.
		/// </summary>
		public void InsertPackageCategory(PackageCategory packageCategory)
		{
			Replace(Environment.PackageCategories, packageCategory, c => c.Id == packageCategory.Id);
			if (packageCategory.Parent != null)
			{
				packageCategory.Parent = Environment.PackageCategories.FirstOrDefault(c => c.Id == packageCategory.Parent.Id) ?? packageCategory.Parent;
			}
			// Child categories and packages that pointed at the replaced instance are re-pointed
			// to the new one, keeping the tree and package links on a single object per Id.
			Environment.PackageCategories.Where(c => c.ParentId == packageCategory.Id).ToList().ForEach(c => c.Parent = packageCategory);
			Environment.Packages.Where(p => p.PackageCategory?.Id == packageCategory.Id).ToList().ForEach(p => p.PackageCategory = packageCategory);
			EditPackageCategory(packageCategory.Id);
		}

		/// <summary>
		/// Deletes the category; its packages become uncategorised and its child categories roots.
		/// </summary>
		public void DeletePackageCategory(Guid categoryId)
		{
			Environment.PackageCategories.RemoveAll(c => c.Id == categoryId);
			DeleteFile(ConfigFolder("categories"), $"{categoryId}.xml");
			// Children become roots and packages become uncategorised, each rewritten so the files
			// agree with memory.
			foreach (var child in Environment.PackageCategories.Where(c => c.ParentId == categoryId).ToList())
			{
				child.Parent = null;
				EditPackageCategory(child.Id);
			}
			foreach (var package in Environment.Packages.Where(p => p.PackageCategory?.Id == categoryId).ToList())
			{
				package.PackageCategory = null;
				EditPackage(package.Id);
			}
		}

		#endregion

		#region Packages

		/// <summary>
		/// A package name must not be empty nor taken by another package.
		/// </summary>
		public bool ValidatePackageName(string packageName)
		{
			// No package is excluded, so a package's own current name is also rejected.
			return !string.IsNullOrWhiteSpace(packageName) && !Environment.Packages.Any(p => string.Equals(p.Name, packageName, StringComparison.OrdinalIgnoreCase));
		}

		public bool DoesPackageExist(Guid packageGuid) => Environment.Packages.Any(p => p.Id == packageGuid);

		/// <summary>
		/// Writes the package (config\packages\{id}\Package.xml) and its private variables.
		/// </summary>
		public void EditPackage(Guid packageId)
		{
			var package = Environment.Packages.First(p => p.Id == packageId);
			package.Path = PackagePath(packageId);
			SaveFile(package.Path, "Package.xml", new XElement("Package",
				new XAttribute("Id", package.Id),
				new XAttribute("Name", package.Name ?? string.Empty),
				new XAttribute("Description", package.Description ?? string.Empty),
				new XAttribute("CategoryId", package.PackageCategory?.Id ?? Guid.Empty),
				new XAttribute("MediaId", package.MediaRevision?.MediaId ?? Guid.Empty),
				new XAttribute("MediaRevision", package.MediaRevision?.Revision ?? 0)));
			// The Variables folder is deleted and rewritten from the in-memory list, so private
			// variables removed in memory also leave the disk.
			var folder = Path.Combine(package.Path, "Variables");
			DeleteFolder(folder);
			package.PrivateVariables.ForEach(v => SaveFile(folder, $"{v.Id}.xml", VariableToXml(v)));
		}

		public void AddPackage(Package package)
		{
			Environment.Packages.Add(package);
			EditPackage(package.Id);
		}

		/// <summary>
		/// Adds the package, or replaces the stored one with the same Id; its Path then points into
		/// this environment.
		/// </summary>
		public void InsertPackage(Package package)
		{
			Replace(Environment.Packages, package, p => p.Id == package.Id);
			if (package.PackageCategory != null)
			{
				package.PackageCategory = Environment.PackageCategories.FirstOrDefault(c => c.Id == package.PackageCategory.Id) ?? package.PackageCategory;
			}
			// Layers and collections that held the old instance are re-pointed to the new one, so
			// the replacement is visible everywhere the package is used.
			foreach (var layerPackage in Environment.Layers.SelectMany(l => l.Packages).Where(p => p.Package?.Id == package.Id))
			{
				layerPackage.Package = package;
			}
			foreach (var collectionPackage in Environment.Collections.SelectMany(c => c.Packages).Where(p => p.Package?.Id == package.Id))
			{
				collectionPackage.Package = package;
			}
			EditPackage(package.Id);
		}

		public void InsertPackage(Package package, ChangeType changeType)
		{
			InsertPackage(package);
			AddAuditingRecord(package.Id, package.Name, nameof(Package), changeType);
		}

		/// <summary>
		/// Deletes the package with its folder and global variables, and takes it out of the layers and
		/// collections that hold it.
		/// </summary>
		public void DeletePackage(Guid packageId)
		{
			// Deleting the package folder also removes its private variables and action sets
			// stored beneath it.
			Environment.Packages.RemoveAll(p => p.Id == packageId);
			DeleteFolder(PackagePath(packageId));
			DeleteFolder(Path.Combine(ConfigFolder("filters"), packageId.ToString()));
			foreach (var variable in Environment.Variables.Where(v => v.ParentId == packageId).ToList())
			{
				Environment.Variables.Remove(variable);
				DeleteFile(ConfigFolder("variables"), $"{variable.Id}.xml");
			}
			foreach (var layer in Environment.Layers.Where(l => l.Packages.RemoveAll(p => p.Package?.Id == packageId) > 0).ToList())
			{
				EditLayer(layer.Id, false);
			}
			// The + evaluates both RemoveAll calls for every collection, unlike ||, so packages
			// and overrides of the package are both removed before deciding whether to save.
			foreach (var collection in Environment.Collections.Where(c => c.Packages.RemoveAll(p => p.Package?.Id == packageId) + c.OverriddenVariables.RemoveAll(v => v.ParentId == packageId) > 0).ToList())
			{
				EditCollection(collection.Id);
			}
		}

		#endregion

		#region Computers and user-targeted layers

		public void EditComputer(Guid computerId)
		{
			var computer = Environment.Computers.First(c => c.Id == computerId);
			SaveFile(ConfigFolder("computers"), $"{computerId}.xml", new XElement("Computer", new XAttribute("Id", computer.Id), new XAttribute("Name", computer.Name ?? string.Empty), new XAttribute("CollectionId", computer.CollectionId)));
		}

		public void DeleteComputer(Guid computerId)
		{
			Environment.Computers.RemoveAll(c => c.Id == computerId);
			DeleteFile(ConfigFolder("computers"), $"{computerId}.xml");
		}

		public void AddComputer(Computer computer)
		{
			Environment.Computers.Add(computer);
			EditComputer(computer.Id);
		}

		public void DeleteUserTargetedLayer(Guid utLayerId)
		{
			Environment.UserTargetedLayers.RemoveAll(l => l.Id == utLayerId);
			DeleteFile(ConfigFolder("usertargetedlayers"), $"{utLayerId}.xml");
		}

		public void EditUserTargetedLayer(Guid utLayerId)
		{
			var layer = Environment.UserTargetedLayers.First(l => l.Id == utLayerId);
			SaveFile(ConfigFolder("usertargetedlayers"), $"{utLayerId}.xml", new XElement("UserTargetedLayer", new XAttribute("Id", layer.Id), new XAttribute("Name", layer.Name ?? string.Empty)));
		}

		public void AddUserTargetedLayer(UserTargetedLayer utLayer)
		{
			Environment.UserTargetedLayers.Add(utLayer);
			EditUserTargetedLayer(utLayer.Id);
		}

		#endregion

		#region Auditing

		/// <summary>
		/// The records of the environment (config\auditing), oldest first.
		/// </summary>
		public List<AuditingRecord> ReadAuditingRecords()
		{
			// Files are named by random Guids, so their order carries nothing and the records are
			// sorted by Time. A missing or unknown ChangeType makes Enum.Parse throw, and a
			// missing Time makes the DateTime conversion throw.
			return LoadAll(ConfigFolder("auditing")).Select(e => new AuditingRecord
			{
				ObjectId = ReadGuid(e, "ObjectId"),
				ObjectName = (string)e.Attribute("ObjectName"),
				ObjectType = (string)e.Attribute("ObjectType"),
				ChangeType = (ChangeType)Enum.Parse(typeof(ChangeType), (string)e.Attribute("ChangeType")),
				Comment = (string)e.Attribute("Comment"),
				UserName = (string)e.Attribute("UserName"),
				Time = (DateTime)e.Attribute("Time")
			}).OrderBy(r => r.Time).ToList();
		}

		/// <summary>
		/// Records a change by the current user, now.
		/// </summary>
		public void AddAuditingRecord(Guid objectId, string objectName, string objectType, ChangeType changeType, string comment = "")
		{
			// A fresh Guid per file means records never overwrite one another.
			SaveFile(ConfigFolder("auditing"), $"{Guid.NewGuid()}.xml", new XElement("AuditingRecord",
				new XAttribute("ObjectId", objectId),
				new XAttribute("ObjectName", objectName ?? string.Empty),
				new XAttribute("ObjectType", objectType ?? string.Empty),
				new XAttribute("ChangeType", changeType),
				new XAttribute("Comment", comment ?? string.Empty),
				new XAttribute("UserName", global::System.Environment.UserName),
				new XAttribute("Time", DateTime.Now)));
		}

		/// <summary>
		/// This removes the folder itself; CheckFilesStructure creates it again.
		/// </summary>
		public void DeleteAllAuditingRecords() => DeleteFolder(ConfigFolder("auditing"));

		#endregion

		private static void Replace<T>(List<T> list, T item, Predicate<T> sameId)
		{
			// Only the first match is replaced, and in place, so the item keeps the old item's
			// position.
			var index = list.FindIndex(sameId);
			if (index < 0) list.Add(item);
			else list[index] = item;
		}

		private static void DeleteFolder(string folder)
		{
			// A missing folder is not an error; an existing one is deleted with everything in it.
			if (Directory.Exists(folder)) Directory.Delete(folder, true);
		}
	}
}
