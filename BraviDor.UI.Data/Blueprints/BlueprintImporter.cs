using BraviDor.Data;
using BraviDor.Data.Threading;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;

namespace BraviDor.UI.Data.Blueprints
{
    public class BlueprintImporter
    {
        /// <summary>
        /// The blueprint to import
        /// </summary>
        private readonly AMBlueprint _blueprint;

        private AMProgress _progress;
        private CancellationToken _cancellationToken;

        private readonly string _filePath;
        private readonly List<Computer> _addedComputers;
        private readonly List<Guid> _removedComputers;

        public BlueprintImporter(AMBlueprint blueprint, string filePath)
        {
            _blueprint = blueprint;
            _filePath = filePath;

            _addedComputers = new List<Computer>();
            _removedComputers = new List<Guid>();
        }

        /// <summary>
        ///   Class constructor, to create a UiBluePrintImporter to deploy a blue print
        /// </summary>
        /// <param name="blueprint"> The blueprint to import </param>
        /// <param name="filePath"> The location of the blueprint </param>
        /// <param name="computerInfo"> Computer Info about the computers which need removed or added </param>
        public BlueprintImporter(AMBlueprint blueprint, string filePath, ComputerInfo computerInfo)
            : this(blueprint, filePath)
        {
            _addedComputers = computerInfo.AddedComputers;
            _removedComputers = computerInfo.RemovedComputers;
        }

        /// <summary>
        /// A simple data class to provide information about the added and removed computers from the deployment
        /// </summary>
        public struct ComputerInfo
        {
            /// <summary>
            /// A List of computers which need to be added
            /// </summary>
            public List<Computer> AddedComputers { get; set; }
            /// <summary>
            /// A list of computers which need to be removed
            /// </summary>
            public List<Guid> RemovedComputers { get; set; }
        }

        /// <summary>
        /// Start to import the Blueprint and report progress back to the caller
        /// </summary>
        /// <param name="progress"> The current progress </param>
        /// <param name="token"> A token to be able to cancel the progress </param>
        public void Start(AMProgress progress, CancellationToken token)
        {
            _progress = progress;
            _cancellationToken = token;

            DoImport();
        }
        public void Start()
        {
            _progress = new AMProgress(a=>{});
            _cancellationToken = new CancellationToken();

            DoImport();
        }

        /// <summary>
        ///   Import all relating files and data from the blueprint
        /// </summary>
        private void DoImport()
        {
            if (!File.Exists(_filePath))
                throw new InvalidOperationException("No file exists at the specified file path.");

            var uiCollections = _blueprint.GetCollections();
            using (var zip = ZipFile.Read(_filePath))
            {
                ImportBlueprint(uiCollections, zip);
            }
        }

        /// <summary>
        /// Only used for progress reporting because of the local variable list needs to be enumerated twice
        /// </summary>
        /// <typeparam name="T"> Type of objects in the list </typeparam>
        /// <param name="list"> Enumerable List of T </param>
        /// <param name="importAction"> a delegate to import each individual object</param>
        /// <param name="statusMessage"> the status message which will be reported </param>
        private void InvokeTask<T>(List<T> list, Action<T> importAction, string statusMessage)
        {
            int total = list.Count;
            if (total > 0)
            {
                _progress.TotalCount = total;
                _progress.CurrentCount = 0;
                _progress.Report(statusMessage);

                var index = 0;
                foreach (var obj in list)
                {
                    _cancellationToken.ThrowIfCancellationRequested();

                    importAction.Invoke(obj);
                    index++;
                    _progress.CurrentCount = index;
                    _progress.Report();
                }
            }

        }

        private void ImportBlueprint(List<UiCollection> uiCollections, ZipFile zip)
        {
            InvokeTask(_blueprint.PackageCategories, obj => obj.Save(), Messages.BpBluePrintDeployer_ImportPackageCategories);
            InvokeTask(uiCollections,
                col => {
                    ResolveCollectionLinkValues(col);
                    col.Save();
                },
                Messages.BpBluePrintDeployer_ImportCollections);
            ImportFiles(zip);
            ImportMedia(zip);
            AddRemoveComputers();
        }

        /// <summary>
        /// Check to see if any variables require updating with a new collection
        /// </summary>
        /// <param name="collection">Collection to reevaluate</param>
        private void ResolveCollectionLinkValues(UiCollection collection)
        {
            foreach (var link in _blueprint.CollectionLinks.Where(cl=>cl.Collection.Id == collection.Id && cl.Property != CollectionLinkProperty.Variable && cl.Collection.Computers.Any()))
            {
                _blueprint.SetValueForCollectionLink(link, true);
            }
        }

        /// <summary>
        /// Import all files for the blueprint
        /// </summary>
        /// <param name="zip"> A single zip, containing all package file directories </param>
        private void ImportFiles(ZipFile zip)
        {
            try
            {
                var itemsToExtract = zip.Entries.Where(e => e.FileName.StartsWith("Files/") && !e.FileName.Equals("Files/", StringComparison.OrdinalIgnoreCase)).ToList();
                InvokeTask(itemsToExtract, ImportFile, Messages.BpBluePrintDeployer_ImportFile);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        private void ImportFile(ZipEntry entry)
        {
            string packageGuid = GetPackageGuidFromFilePath(entry.FileName);

            string environmentConfigPath =
                $@"{Registry.GetCentralPath()}\{UIDataController.Controller.Environment.Id}\config";

            string destinationDir = string.IsNullOrEmpty(packageGuid) ? environmentConfigPath :
                $@"{UIDataController.Controller.Manager.GetCentralPath()}\{UIDataController.Controller.Environment.Id}\config\packages\{packageGuid}\Files";

            entry.FileName = Path.GetFileName(entry.FileName);
            entry.Extract(destinationDir, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
        }

        private string GetPackageGuidFromFilePath(string path)
        {
            if (!string.IsNullOrEmpty(path) && path.Length >= 43)
            {
                Regex expression = new Regex("^/[a-z0-9]{8}-[a-z0-9]{4}-[a-z0-9]{4}-[a-z0-9]{4}-[a-z0-9]{12}/$");
                Match match = expression.Match(path, 5, 38);
                if (match.Success)
                {
                    return match.Value.Trim(new[] { '/' });
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Only import those medias which are contained in the clipboard packages
        /// </summary>
        /// <param name="zip">A single zip, containing all package file directories</param>
        private void ImportMedia(ZipFile zip)
        {
            if (!_blueprint.ExportMedia || zip == null)
                return;
            string mediaRootDirectory = Registry.GetCentralPath();

            var mediaToExtract = zip.Entries
                .Where(e => e.FileName.StartsWith("Media/") && !e.FileName.Equals("Media/", StringComparison.OrdinalIgnoreCase))
                .ToList();

            InvokeTask(mediaToExtract,
                entry =>
                {
                    if (IsWithinDirectory(mediaRootDirectory, entry.FileName))
                        entry.Extract(mediaRootDirectory, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                },
                Messages.BpBluePrintDeployer_ImportMedia);
        }

        private static bool IsWithinDirectory(string baseDirectory, string relativePath)
        {
            string root = string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory;
            string basePath = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string targetPath = Path.GetFullPath(Path.Combine(root, relativePath));
            return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Add and remove computers from the Environment
        /// </summary>
        private void AddRemoveComputers()
        {
            InvokeTask(_addedComputers,
                computer =>
                {
                    if (UIDataController.Controller.Environment.Computers.All(c => c.Id != computer.Id))
                        UIDataController.Controller.Manager.AddComputer(computer);
                },
                Messages.BpBluePrintDeployer_ManagerAddComputer);

            InvokeTask(_removedComputers, computer => UIDataController.Controller.Manager.DeleteComputer(computer), Messages.BpBluePrintDeployer_ManagerDeleteComputer);
        }
    }
}
