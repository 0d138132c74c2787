/*
 * Holds a saved environment template: its metadata, wrapped collections, layers and packages, the
 * variables chosen as visible, and links that tie variables to a shared value or to a collection's
 * computers. Save writes a folder containing "{Name}.bin" made with BinaryFormatter, plus "Media"
 * and "Files" subfolders. Load reads the root-level .bin entry back out of a zip, and GetSize sums
 * the zip entries under those same two prefixes. Most cleanup methods keep only what belongs to a
 * package placed in some layer of the blueprint's collections, so Collections must be current
 * before they run. Several methods read the live environment through UIDataController.Controller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using BraviDor.Data;
using BraviDor.Data.System;
using BraviDor.Data.Threading;
using BraviDor.Data.Validation;
using Ionic.Zip;

namespace BraviDor.UI.Data.Blueprints
{
   /// <summary>
   /// BinaryFormatter does not run the constructor when it deserializes, so the [NonSerialized]
   /// fields below come back as null, false and 0; the Load methods set Location again afterwards.
   /// </summary>
   [Serializable]
    public class AMBlueprint : IUiEnvironment
    {
        /// <summary>
        /// Backing field for Location; it is not serialized because a file's own path is assigned
        /// when it is loaded.
        /// </summary>
        [NonSerialized]
        private string _location;

        [NonSerialized]
        private bool _exportMedia;

        /// <summary>
        /// Each entry is (variable Id, owning package Id), the same pair used to identify a
        /// variable everywhere in this class.
        /// </summary>
        private readonly List<Tuple<Guid, Guid>> _visibleVariableIds;

        /// <summary>
        /// Uncompressed byte total of the "Media/" zip entries. GetSize is the only method that
        /// sets it, so MediaIncluded stays false after Load until GetSize has run.
        /// </summary>
        [NonSerialized]
        private long _mediaSize;

        /// <summary>
        /// Package Id to its media record, filled by MemorizePackageMedias and serialized with the
        /// blueprint.
        /// </summary>
        private readonly Dictionary<Guid, PackageMediaStorage> _packageMediaStorage;

        /// <summary>
        /// Cache built by RemapPackageMediasStorage; setting it to null forces a rebuild on the
        /// next read.
        /// </summary>
        private List<Tuple<Guid, MediaImportState, PackageMediaStorage>> _packageMediaTuples;

        #region Metadata

        public string Version { get; set; }

        public string Author { get; set; }

        public string Company { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The Save overload that takes no argument treats this as a target folder, while Load,
        /// GetSize and validation treat it as a file path.
        /// </summary>
        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// Byte length of the zip file, set only by the static Load(string).
        /// </summary>
        public long FullSize { get; private set; }


        /// <summary>
        /// Changing this clears the cached media tuples, because every import state that
        /// RemapPackageMediasStorage computes depends on it.
        /// </summary>
        public bool ExportMedia
        {
            get { return _exportMedia; }
            set {
                _exportMedia = value;
                _packageMediaTuples = null;
            }
        }

        #endregion Metadata

        #region Content

        public List<UiCollection> Collections { get; private set; }

        public List<UiLayer> Layers { get; private set; }

        public List<UiPackage> Packages { get; private set; }

        //Because we need to track this in environment
        public UiPackageCategoryList PackageCategories { get; private set; }

        // A collection of variables linked to a value (excluding variable overrides)
        public List<VariableLink> VariableLinks { get; set; }

        public CollectionLinks CollectionLinks { get; private set; }

        /// <summary>
        /// Stays false until GetSize has found a non-empty "Media/" section.
        /// </summary>
        public bool MediaIncluded => _mediaSize > 0;

        public ReadOnlyCollection<Tuple<Guid, Guid>> VisibleVariableIds => _visibleVariableIds.AsReadOnly();

        /// <summary>
        /// Reading this property can rewrite the MediaStorage of packages, through
        /// RemapPackageMediasStorage, the first time it is read after the cache was cleared.
        /// </summary>
        public List<Tuple<Guid, MediaImportState, PackageMediaStorage>> PackageMediaStorage
        {
            get
            {
                RemapPackageMediasStorage();
                return _packageMediaTuples;
            }
        }

        #endregion Content

        /// <summary>
        /// Builds one (package Id, state, stored media) tuple per memorized package media, matching
        /// each against the environment's media by Equals. When a match is used as
        /// ExistsInEnvironment, the package's MediaStorage is replaced with the environment's
        /// media. For example, a media item absent from the environment, with ExportMedia on and a
        /// "Media/" section of 500 bytes, yields MissingButExistsInBlueprint. The same item yields
        /// Missing when ExportMedia is off.
        /// </summary>
        public void RemapPackageMediasStorage()
        {
            if (_packageMediaTuples == null)
            {
                var mediasInEnvironment = UIDataController.Controller.Manager.ReadMedia();
                _packageMediaTuples = new List<Tuple<Guid, MediaImportState, PackageMediaStorage>>();
                foreach (var media in _packageMediaStorage)
                {
                    MediaImportState state;
                    // ReadMedia is called once per rebuild, not once per package.
                    var associatedMedia = mediasInEnvironment.FirstOrDefault(m => m.Equals(media.Value.MediaInfo));
                    if (associatedMedia != null)
                    {
                        // With export on, the blueprint's bundled media takes precedence over the
                        // environment copy whenever the zip held any media.
                        if (ExportMedia)
                        {
                            if (MediaExistsInBlueprint(media.Value.MediaInfo))
                                state = MediaImportState.ExistsInBlueprint;
                            else
                            {
                                state = MediaImportState.ExistsInEnvironment;
                                SetMediaFromCurrentEnvironment(media.Key, associatedMedia);
                            }
                        }
                        else
                        {
                            state = MediaImportState.ExistsInEnvironment;
                            SetMediaFromCurrentEnvironment(media.Key, associatedMedia);

                        }
                    }
                    else
                    {
                        // Without a matching environment media, the only fallback is media bundled
                        // in the blueprint.
                        if (ExportMedia)
                            state = MediaExistsInBlueprint(media.Value.MediaInfo)  ? MediaImportState.MissingButExistsInBlueprint : MediaImportState.Missing;
                        else state = MediaImportState.Missing;
                    }


                    var tuple = new Tuple<Guid, MediaImportState, PackageMediaStorage>(media.Key, state, media.Value);
                    _packageMediaTuples.Add(tuple);
                }
            }
        }

        /// <summary>
        /// Points the package at the environment's media but keeps its revision number; it does
        /// nothing if no package has that Id.
        /// </summary>
        private void SetMediaFromCurrentEnvironment(Guid packageId, MediaInfo associatedMedia)
        {
            //Package seems to requiring media, set the product from the current environment
            var package = Packages.FirstOrDefault(p => p.Id == packageId);

            if (package != null)
            {
                var revNo = package.MediaStorage.RevisionNo;
                package.MediaStorage = new PackageMediaStorage { MediaInfo = associatedMedia, RevisionNo = revNo };

            }
        }

        /// <summary>
        /// The argument is not consulted: the result is true whenever the last GetSize call found
        /// more than zero bytes under "Media/".
        /// </summary>
        private bool MediaExistsInBlueprint(MediaInfo mediaInfo)
        {
            return _mediaSize > 0;
        }

        /// <summary>
        /// Rebuilds the media map from scratch from the current Packages, skipping packages whose
        /// media info is null or default.
        /// </summary>
        public void MemorizePackageMedias()
        {
            _packageMediaStorage.Clear();
            foreach (var p in Packages)
            {
                if (p.MediaStorage != null && !p.MediaStorage.IsMediaInfoNullOrDefault())
                {
                    _packageMediaStorage.Add(p.Id,p.MediaStorage);
                }
            }
        }

        #region Constructors

        /// <summary>
        /// Every collection starts empty so that the other members can enumerate them without null
        /// checks.
        /// </summary>
        public AMBlueprint()
        {
            Collections = new List<UiCollection>();
            Layers = new List<UiLayer>();
            Packages = new List<UiPackage>();
            _location = string.Empty;
            PackageCategories = new UiPackageCategoryList();
            VariableLinks = new List<VariableLink>();
            _visibleVariableIds = new List<Tuple<Guid, Guid>>();
            _packageMediaStorage = new Dictionary<Guid, PackageMediaStorage>();
            CollectionLinks = new CollectionLinks();
        }

        #endregion Constructors

        /// <summary>
        /// Refreshes the hierarchy strings, then sorts by OrderNumber with 0 meaning unordered, so
        /// it sorts last. For example, orders 2, 0 and 1 come back as 1, 2, 0.
        /// </summary>
        public List<UiCollection> GetCollections()
        {
            SetCollectionHierarchies();
            return Collections.OrderBy(c => c.OrderNumber == 0 ? int.MaxValue : c.OrderNumber).ToList();
        }

        /// <summary>
        /// Remove old or non-existent collections, used for serializing older blueprints
        /// </summary>
        public void PruneCollections()
        {
            // Works from a copy, because Collections is rebuilt from the environment's current
            // collections. Only the ordering fields of the old entries are carried over.
            var oldCollections = new List<UiCollection>(Collections);
            Collections.Clear();
            var environmentCollections = UIDataController.Controller.Environment.Collections;
            
            //remove the existing collections
            oldCollections.RemoveAll(c => environmentCollections.All(ec => ec.Id != c.Id));

            //Let's add old collections to new list
            foreach (var oldCollection in oldCollections)
            {
                // This lookup cannot miss, because the entries without an environment match were
                // removed just above.
                var col = environmentCollections.FirstOrDefault(c => c.Id == oldCollection.Id);
                Collections.Add(new UiCollection(this, col)
                {
                    DeploymentOrder = oldCollection.DeploymentOrder,
                    OrderNumber = oldCollection.OrderNumber
                });
            }


            //Finally, clear the temporary list
            oldCollections.Clear();
            // Cleanup runs only after Collections is rebuilt, because it drops anything whose
            // package is not in a layer of these collections.
            CleanUpInconsistencies();  //<-- Check for removed stuff here
            UpdateCollectionReferencesForCollectionLinks();
        }

        /// <summary>
        /// Update the collection references for UI
        /// </summary>
        private void UpdateCollectionReferencesForCollectionLinks()
        {
            // Collection links are pointed at the new UiCollection instances, matched by Id, so
            // they no longer reference the wrappers that were replaced. Links with no match keep
            // their old reference.
            foreach (var link in CollectionLinks)
            {
                var collection = Collections.FirstOrDefault(c => c.Id == link.Collection.Id);
                if (collection != null) link.Collection = collection;
            }
        }

        /// <summary>
        /// Update collections based on removal/adding data
        /// </summary>
        /// <param name="updatedCollections">List of collections to update</param>
        public void UpdateCollections(List<Collection> updatedCollections)
        {
            //Remove stuff deleted from the Environment (from Blueprint)
            Collections.RemoveAll(uiC => updatedCollections.All(c => c.Id != uiC.Id));

            //Add stuff added to the Environment to the new Blueprint
            Collections.AddRange(updatedCollections.Where(c => Collections.All(uic => uic.Id != c.Id)).Select(c => new UiCollection(this, c)));
            // Runs after the add and remove so that links and visible variables of packages that
            // no longer appear in any collection are dropped.
            CleanUpInconsistencies();
        }

        /// <summary>
        /// This order refreshes categories first, then removes visible variables, value links and
        /// collection links for packages outside the collections.
        /// </summary>
        public void CleanUpInconsistencies()
        {
            SetPackageCategories();
            CleanupVisibleVariables();
            CleanupVariableLinks();
            CleanupVariableToCollectionLinks();
        }

       
        /// <summary>
        /// Rebinds both kinds of link to the override variable objects held by the collections,
        /// copying each linked value onto the override.
        /// </summary>
        public void SwapCollectionOverridesForVariableLinks()
        {
            SwapVariableLinks();
            SwapCollectionLinks();
        }

        /// <summary>
        /// Returns -1 when no file exists at Location. Otherwise it also refreshes _mediaSize,
        /// which MediaIncluded and the media import states depend on.
        /// </summary>
        public long GetSize()
        {
            long size = -1;
            if (!File.Exists(Location)) return size;
            using (var zipFile = ZipFile.Read(Location))
            {
                // The "Media/" and "Files/" prefixes match the subfolder names that Save writes.
                _mediaSize = zipFile.Entries.Where(e => e.FileName.StartsWith("Media/"))
                             .Sum(entry => entry.UncompressedSize);

                var filesSize = zipFile.Entries.Where(e => e.FileName.StartsWith("Files/"))
                             .Sum(entry => entry.UncompressedSize);
                size = _mediaSize + filesSize;

            }
            return size;
        }

        /// <summary>
        /// Removes every collection override whose owning package is a package of the live
        /// environment.
        /// </summary>
        public void ClearCollectionPackageOverrides()
        {
            var packageIds = UIDataController.Controller.Environment.Packages.Select(p => p.Id);
            foreach (var c in Collections)
            {
                c.Collection.OverriddenVariables.RemoveAll(ov => packageIds.Contains(ov.ParentId));
            }
        }

        /// <summary>
        /// Adds an override to each collection for every global variable whose (Id, ParentId) pair
        /// is marked visible.
        /// </summary>
        public void SetCollectionPackageOverrides()
        {
            foreach (var c in Collections)
            {
                foreach (var variable in c.GetGlobalVariables().Where(v => _visibleVariableIds.FirstOrDefault(i => i.Item1 == v.Variable.Id && i.Item2 == v.Variable.ParentId) != null))
                {
                    c.AddVariableOverride(variable.Variable);
                }
            }
        }

        public BluePrintZipper GetBluePrintZipper()
        {
            return new BluePrintZipper(this);
        }

        public void Save()
        {
            Save(Location);
        }

        public void Save(string path)
        {
            // Here path is a folder: the binary file and the Media and Files subfolders are all
            // created inside it.
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            // The file name comes from Name, so blueprints with the same name overwrite each other
            // in one folder.
            var bluePrintPath = string.Format("{0}\\{1}.bin", path, Name);
            using (Stream stream = File.Create(bluePrintPath))
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, this);
            }

            //SaveMedia
            if (ExportMedia)
            {
                // Media is laid out as Media/{media Id}/{revision number}, copied from that
                // revision's directory.
                var mediaPath = Path.Combine(path, "Media");
                Directory.CreateDirectory(mediaPath);
                foreach (var pStorage in this.Packages.Where(p => p.MediaStorage != null && !p.MediaStorage.IsMediaInfoNullOrDefault()).Select(p => p.MediaStorage))
                {
                    var packagePath = Path.Combine(mediaPath, pStorage.MediaInfo.Id.ToString(), pStorage.RevisionNo.ToString());
                    Directory.CreateDirectory(packagePath);
                    CopyFiles(pStorage.GetPathToRevision(), packagePath);

                }
            }

            //Save Files
            var filesPath = Path.Combine(path, "Files");
            Directory.CreateDirectory(filesPath);
            // Each package's files go to Files/{package Id}; packages whose FilesDirectory does
            // not exist are skipped.
            foreach (var p in Packages.Where(p => Directory.Exists(p.FilesDirectory)))
            {
                var packagePath = Path.Combine(filesPath, p.Id.ToString());
                Directory.CreateDirectory(packagePath);
                CopyFiles(p.FilesDirectory, packagePath);
            }


        }

        private static void CopyFiles(string source, string target)
        {
            EnvironmentDataManager.CopyDirectoryDeep(source, target);
        }

        public AMBlueprint Load()
        {
            return Load(Location);
        }

        /// <summary>
        /// Returns null for an empty path, or when the zip has no .bin entry at its root. The
        /// result is a new object, so the instance overload leaves the object it is called on
        /// untouched.
        /// </summary>
        public static AMBlueprint Load(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;

            AMBlueprint bp = null;
            using (var zipFile = ZipFile.Read(path))
            {
                // An entry name without "/" sits at the zip root, which keeps .bin files inside
                // Media or Files from being picked.
                var binFileEntry = zipFile.Entries.FirstOrDefault(e => e.FileName.EndsWith(".bin") && !e.FileName.Contains("/"));
                if (binFileEntry != null)
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        binFileEntry.Extract(memoryStream);
                        // Extract leaves the stream positioned at its end, so it must be rewound
                        // before deserializing.
                        memoryStream.Seek(0, SeekOrigin.Begin);
                        var bf = new BinaryFormatter { Binder = new BlueprintSerializationBinder() };
                        bp = (AMBlueprint)bf.Deserialize(memoryStream);
                        // FullSize is the compressed zip size, while GetSize reports uncompressed
                        // entry sizes.
                        bp.FullSize = new FileInfo(path).Length;
                        bp.Location = path;
                    }
                }
            }

            return bp;
        }
        /// <summary>
        /// Despite its name, path is the .bin file itself; returns null if it does not exist.
        /// FullSize is left at 0.
        /// </summary>
        public static AMBlueprint LoadFromFolder(string path)
        {
            if (!File.Exists(path)) return null;

            AMBlueprint bp;
            using (Stream stream = File.OpenRead(path))
            {
                var formatter = new BinaryFormatter { Binder = new BlueprintSerializationBinder() };
                bp = (AMBlueprint)formatter.Deserialize(stream);
            }
            bp.Location = path;
            return bp;
        }

        /// <summary>
        /// Saves each collection in display order; GetCollections also refreshes the hierarchy
        /// strings first.
        /// </summary>
        public void Imprint()
        {
            foreach (var collection in GetCollections())
            {
                collection.Save();
            }
        }

        /// <summary>
        /// Compares the four text fields, then checks that every collection Id and visible variable
        /// pair of this instance appears in obj. The check runs in that direction only, so extra
        /// items in obj do not cause a mismatch.
        /// </summary>
        public override bool Equals(object obj)
        {
            var bpCast = obj as AMBlueprint;
            if (bpCast == null) return false;
            if (Name != bpCast.Name) return false;
            if (Author != bpCast.Author) return false;
            if (Company != bpCast.Company) return false;
            if (Description != bpCast.Description) return false;

            if (!Collections.TrueForAll(c => bpCast.Collections.Any(p => p.Id == c.Id))) return false;
            if (_visibleVariableIds.Any(visibleVariableTuple => bpCast.VisibleVariableIds.FirstOrDefault(v => v.Item1 == visibleVariableTuple.Item1 && v.Item2 == visibleVariableTuple.Item2) == null))
            {
                return false;
            }
            return true;
        }

        #region Helper methods

        /// <summary>
        /// Only collections whose parent is also in this blueprint get a hierarchy string, and that
        /// string is the path of the parent.
        /// </summary>
        public void SetCollectionHierarchies()
        {
            var collectionList = Collections.Select(c => c.Collection);
            foreach (var c in Collections.Where(c => c.Collection.Parent != null && collectionList.Any(o => o.Id == c.Collection.ParentId)))
            {
                c.CollectionHierarchy = GetCollectionHierarchy(c.Collection.Parent);
            }
        }

        /// <summary>
        /// Recurses upward while each parent is part of the blueprint. With collections A, B and C
        /// chained as parents, and A and B in the blueprint, B yields "A/B". If A is not in the
        /// blueprint, B yields just "B".
        /// </summary>
        private string GetCollectionHierarchy(Collection col)
        {
            if (col.Parent != null && Collections.FirstOrDefault(c => c.Collection.Id == col.ParentId) != null)
                return String.Format("{0}/{1}", GetCollectionHierarchy(col.Parent), col.Name);
            return String.Format("{0}", col.Name);
        }

        /// <summary>
        /// True when any layer of any collection in the blueprint holds a package with this Id; the
        /// cleanup methods use this as their keep-or-drop test.
        /// </summary>
        private bool DoesPackageBelongToCollection(Guid packageId)
        {
            return Collections.SelectMany(collection => collection.Layers).Any(layers => layers.Packages.Any(p => p.Id == packageId));
        }

        /// <summary>
        /// Adds the category of each package to PackageCategories.
        /// </summary>
        public List<UiPackageCategory> SetPackageCategories()
        {
            var categoriesNotAdded = new List<UiPackageCategory>();
            foreach (var p in Packages)
            {
                PackageCategories.Add(p.Package.PackageCategory);
            }
            return categoriesNotAdded;
        }

        /// <summary>
        /// When several collections override the same (Id, ParentId) variable, only the first, in
        /// collection order, is returned.
        /// </summary>
        public List<UiVariable> GetAllCollectionOverrides()
        {
            return Collections.SelectMany(c => c.OverriddenVariables)
                .GroupBy(v => new { v.Variable.Id, v.Variable.ParentId })
                .Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Ignores a pair that is already present, so the list holds no duplicates.
        /// </summary>
        public void AddVisibleVariable(Guid variableId, Guid parentId)
        {
            if (_visibleVariableIds.FirstOrDefault(t => t.Item1 == variableId && t.Item2 == parentId) == null)
            {
                _visibleVariableIds.Add(Tuple.Create(variableId, parentId));
            }
        }

        public void RemoveVisibleVariable(Guid variableId, Guid parentId)
        {
            var item = _visibleVariableIds.FirstOrDefault(t => t.Item1 == variableId && t.Item2 == parentId);
            if (item != null) _visibleVariableIds.Remove(item);
        }

        public void RemoveAllVisibleVariables()
        {
            _visibleVariableIds.Clear();
            ClearCollectionPackageOverrides();
        }

        public void CleanupVisibleVariables()
        {
            //Kind of hacky, but had to make a List copy first because removing items while enumerating!
            var removeListCopy = _visibleVariableIds.Select(v => v.Item2).Distinct().ToList().Where(p => !DoesPackageBelongToCollection(p)).ToList();
            // Removes every visible pair whose owning package is in no collection layer.
            foreach (var pack in removeListCopy.SelectMany(parentId => _visibleVariableIds.Where(v => v.Item2 == parentId).ToList()))
            {
                _visibleVariableIds.Remove(pack);
            }
        }
        #endregion Helper methods

        #region Variable Links
        //Try to find a variable link from any variable
        public VariableLinkToValue GetVariableLink(UiVariable variable)
        {
            if (variable == null) return null;
            // Matches by (Id, ParentId), not by object. The first link that contains the variable
            // is cast with "as", so the result is null when that link is not a
            // VariableLinkToValue.
            return VariableLinks.FirstOrDefault(link => link.LinkedVariables.FirstOrDefault(v => v.Variable.Id == variable.Variable.Id && v.Variable.ParentId == variable.Variable.ParentId) != null) as VariableLinkToValue;
        }

        public bool IsVariableLinked(UiVariable variable)
        {
            return GetVariableLink(variable) != null;
        }

        /// <summary>
        /// Link variables together
        /// </summary>
        /// <param name="variables">The source variables</param>
        /// <param name="destinationVariable">The variable to link the source variables to</param>
        public void LinkVariables(List<UiVariable> variables, UiVariable destinationVariable)
        {
            // Only string-typed variables are looked up for a collection link.
            var link = GetVariableLink(destinationVariable);
            var collectionLink = destinationVariable.Variable.Type == typeof(string) ? CollectionLinks.GetVariableToCollectionLink(destinationVariable) : null;

           //If the variable link is not explicitly given and there is just one mapper for 
           //both destination and source, let's assume you want to link those together
            if (link == null  && variables.Count == 1)
            {
                link = GetVariableLink(variables[0]);
            }

            if (collectionLink == null && variables.Count == 1)
            {
                collectionLink =  variables[0].Variable.Type == typeof(string) ? CollectionLinks.GetVariableToCollectionLink(variables[0]) : null;
            }

            // A collection link wins over a value link. An existing value link is dissolved into
            // collection links, and the destination and each source get a copy of the collection
            // link's settings unless they already have one.
            if (collectionLink != null)
            {
                if (link != null)
                {
                    RelinkVariablesToCollection(link, collectionLink); //Remove variable and switch it to become collection link
                }

                if (!CollectionLinks.IsVariableLinkedToCollection(destinationVariable))
                {
                    CollectionLinks.Add(new VariableLinkToCollection
                    {
                        Collection = collectionLink.Collection,
                        Computer = collectionLink.Computer,
                        Property = collectionLink.Property,
                        Separator = collectionLink.Separator,
                        LinkedVariable = destinationVariable
                    });
                }

                // Sources already linked to a collection keep their existing link.
                foreach (var variable in variables.Where(v => !CollectionLinks.IsVariableLinkedToCollection(v)))
                {
                    CollectionLinks.Add(new VariableLinkToCollection
                    {
                        Collection = collectionLink.Collection,
                        Computer = collectionLink.Computer,
                        Property = collectionLink.Property,
                        Separator =collectionLink.Separator,
                        LinkedVariable = variable
                    });
                }
            }
            else
            {
                // If no value link was found on the destination or on a single source, this call
                // returns without linking anything.
                LinkVariables(variables, destinationVariable, link);
           
            }
        }

        
        /// <summary>
        /// Link variables together
        /// </summary>
        /// <param name="variables">The source variables</param>
        /// <param name="destinationVariable">The variable to link the source variables to</param>
        /// <param name="link">The link to extend; nothing is linked if null.</param>
        public void LinkVariables(List<UiVariable> variables, UiVariable destinationVariable, VariableLinkToValue link)
        {
            // Adds the link to VariableLinks if needed, then adds the destination and the sources,
            // skipping any (Id, ParentId) pair the link already contains.
            if (link == null) return;

            //Register link if it is not known yet
            if (!VariableLinks.Contains(link))
            {
                VariableLinks.Add(link);
            }

            //Add destination
            if (link.LinkedVariables.FirstOrDefault(v => v.Variable.Id == destinationVariable.Variable.Id && v.Variable.ParentId == destinationVariable.Variable.ParentId) == null)
                link.LinkedVariables.Add(destinationVariable);

            //Add links
            foreach (var variable in variables.Where(variable => link.LinkedVariables.FirstOrDefault(v => v.Variable.Id == variable.Variable.Id && v.Variable.ParentId == variable.Variable.ParentId) == null))
            {
                link.LinkedVariables.Add(variable);
            }
        }

        /// <summary>
        /// Each variable is removed from the link it belongs to.
        /// </summary>
        public void UnlinkVariables(List<UiVariable> variables)
        {

            foreach (var variable in variables)
            {
                var link = GetVariableLink(variable);
                if (link != null)
                {
                    link.LinkedVariables.Remove(variable);

                    //Cleanup if needed
                    if (link.LinkedVariables.Count <= 1)
                    {
                        // A link left with one variable or none ties nothing together, so it is
                        // dropped.
                        VariableLinks.Remove(link);
                    }
                }
            }

        }

        /// <summary>
        /// Variables with no matching collection override are dropped from the link, because the
        /// list is rebuilt from matches only.
        /// </summary>
        private void SwapVariableLinks()
        {
            foreach (var link in VariableLinks)
            {
                var newLinks = new List<UiVariable>();
                foreach (var linkVariable in link.LinkedVariables)
                {
                    var variable = Collections.SelectMany(c => c.OverriddenVariables)
                        .FirstOrDefault(ov => ov.Variable.Id == linkVariable.Variable.Id && ov.Variable.ParentId == linkVariable.Variable.ParentId);

                    if (variable != null)
                    {
                        variable.Value = linkVariable.Value;
                        newLinks.Add(variable);
                    }
                }
                // The rebuilt list is swapped in after the inner loop, since LinkedVariables
                // cannot change while it is being enumerated.
                link.LinkedVariables.Clear();
                link.LinkedVariables.AddRange(newLinks);
            }
        }

        /// <summary>
        /// The outer and inner lists are copied first, because UnlinkVariables removes items from
        /// both.
        /// </summary>
        public void CleanupVariableLinks()
        {
            foreach (var link in VariableLinks.ToList())
            {
                foreach (var variable in link.LinkedVariables.ToList())
                {
                    if (!DoesPackageBelongToCollection(variable.Variable.ParentId))
                    {
                        UnlinkVariables(new List<UiVariable>() {variable});
                    }
                }
            }
        }

       
        /// <summary>
        /// Relinks variable link to collection link
        /// </summary>
        /// <param name="variableLink"></param>
        /// <param name="collectionLink"></param>
        public void RelinkVariablesToCollection(VariableLinkToValue variableLink, VariableLinkToCollection collectionLink)
        {
            // Gives every variable of the value link the collection link's settings, then removes
            // the value link.
            if (variableLink == null) return;
            foreach (var v in variableLink.LinkedVariables)
            {
                CollectionLinks.LinkVariableToCollection(v, collectionLink.Collection, collectionLink.Computer, collectionLink.Property, collectionLink.Separator);
            }

            VariableLinks.Remove(variableLink);
        }

        /// <summary>
        /// The links are copied first, because unlinking changes CollectionLinks during the loop.
        /// </summary>
        public void CleanupVariableToCollectionLinks()
        {
            foreach (var v in CollectionLinks.ToList().Select(cl => cl.LinkedVariable).Where(variable => !DoesPackageBelongToCollection(variable.Variable.ParentId)))
            {
                CollectionLinks.UnlinkVariableFromCollection(v);
            }
        }

        /// <summary>
        /// Writes the chosen computers' text for Property into the linked variable. First or Last
        /// gives an empty string when the collection has no computers.
        /// </summary>
        public void SetValueForCollectionLink(VariableLinkToCollection link, bool resolve)
        {
            if (link == null) return;
            switch (link.Computer)
            {
                case CollectionLinkComputer.First:
                    var computerFirst = link.Collection.Computers.FirstOrDefault();
                    link.LinkedVariable.Value = computerFirst == null ? string.Empty : computerFirst.ToString(link.Property,resolve);
                    break;
                case CollectionLinkComputer.Last:
                    var computerLast = link.Collection.Computers.LastOrDefault();
                    link.LinkedVariable.Value = computerLast == null ? string.Empty : computerLast.ToString(link.Property, resolve);
                    break;
                case CollectionLinkComputer.All:
                        // Each value is followed by the separator and the trailing separator
                        // characters are trimmed. For example, "a" and "b" with "," become "a,b,",
                        // which turns into "a,b".
                        link.LinkedVariable.Value = link.Collection.Computers.Aggregate("", (current, computer) => current + (computer.ToString(link.Property, resolve) + link.Separator)).TrimEnd(link.Separator.ToCharArray());
                    break;

            }

        }

        /// <summary>
        /// Unlike SwapVariableLinks, a collection link with no matching override keeps its current
        /// variable.
        /// </summary>
        private void SwapCollectionLinks()
        {
            foreach (var collectionLink in CollectionLinks)
            {
                var variable = Collections.SelectMany(c => c.OverriddenVariables).FirstOrDefault(ov => ov.Variable.Id == collectionLink.LinkedVariable.Variable.Id && ov.Variable.ParentId == collectionLink.LinkedVariable.Variable.ParentId);

                if (variable != null)
                {
                    variable.Value = collectionLink.LinkedVariable.Value;
                    collectionLink.LinkedVariable = variable;
                }
            }
        }
        #endregion Variable Links

        #region Validation

        /// <summary>
        /// Returns the first failure, checked in this order: Name, Version, Author, Company,
        /// Description, Location. It returns a valid result only if all of them pass.
        /// </summary>
        public ValidationResult ValidateMetadata()
        {
           
            if (string.IsNullOrEmpty(Name))
            {
                return new ValidationResult("Blueprint name cannot be empty", ObjectUtils.GetPropertyName(() => Name));
            }

            var validateVersionResult = ValidateVersion();
            if (!validateVersionResult.IsValid)
                return validateVersionResult;

            if (string.IsNullOrEmpty(Author))
            {
                return new ValidationResult("Blueprint author cannot be empty", ObjectUtils.GetPropertyName(() => Author));
            }

            if (string.IsNullOrEmpty(Company))
            {
                return new ValidationResult("Blueprint company name cannot be empty", ObjectUtils.GetPropertyName(() => Company));
            }

            if (string.IsNullOrEmpty(Description))
            {
                return new ValidationResult("Blueprint description name cannot be empty", ObjectUtils.GetPropertyName(() => Description));
            }

            var validateLocationResult = ValidationRules.ValidatePath(Location);
            if (!validateLocationResult.IsValid)
            {
                // The property name is set here so the message is tied to Location.
                validateLocationResult.PropertyName = ObjectUtils.GetPropertyName(() => Location);
                return validateLocationResult;
            }
            return new ValidationResult(true);
        }

        /// <summary>
        /// Every failure result carries the Version property name and a message.
        /// </summary>
        private ValidationResult ValidateVersion()
        {
            var result = new ValidationResult {PropertyName = ObjectUtils.GetPropertyName(() => Version)};

            if (string.IsNullOrEmpty(Version))
            {
                result.ValidationMessage = "Blueprint version cannot be empty";
                return result;
            }

            // Only digits are allowed, so signs, spaces and decimals are rejected.
            if (!System.Text.RegularExpressions.Regex.IsMatch(Version, @"^\d+$" ))
            {
                result.ValidationMessage = "Blueprint version should be non-negative integer";
                return result;
            }

            // Digits alone can still overflow Int32. For example, "99999999999" passes the regex,
            // but int.Parse throws, and the same message is returned.
            try
            {
                int.Parse(Version);
            }
            catch (Exception)
            {
                result.ValidationMessage = "Blueprint version should be non-negative integer";
                return result;
            }

            return new ValidationResult(true);

        }
        #endregion Validation


        #region Package

        /// <summary>
        /// Returns the existing wrapper for this package Id, or creates and adds one, so Packages
        /// never holds two for the same Id.
        /// </summary>
        public UiPackage NewPackage(Package package)
        {
            var uiPackage = Packages.FirstOrDefault(p => p.Id == package.Id);
            if (uiPackage == null)
            {
                uiPackage = new UiPackage(package);
                Packages.Add(uiPackage);
            }
            return uiPackage;
        }

        #endregion Package

        #region Layer region
        /// <summary>
        /// The same get-or-create by Id as NewPackage, matched on the wrapped layer's Id.
        /// </summary>
        public UiLayer NewLayer(Layer layer)
        {
            var uiLayer = Layers.FirstOrDefault(l => l.Layer.Id == layer.Id);
            if (uiLayer == null)
            {
                uiLayer = new UiLayer(this, layer);
                Layers.Add(uiLayer);
            }

            return uiLayer;
        }

        #endregion Layer region

        /// <summary>
        /// Asks each package wrapper to refresh itself through UpdatePackage.
        /// </summary>
        public void UpdateBlueprint()
        {
            if (Packages != null) Packages.ForEach(p =>
            {
                p.UpdatePackage();
            });
        }
    }
}
