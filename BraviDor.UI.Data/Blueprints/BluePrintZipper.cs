/*
 * Packs a blueprint into a single zip archive at the blueprint's location. The archive holds the
 * media revision folders (only when media export is on), each package's top-level files, and a
 * binary-serialized copy of the blueprint named "<Name>.bin". SaveToZip stores the progress
 * reporter and cancellation token in fields, then adds media, files and the serialized object in
 * that order, and one Save call writes them all. While Save runs, DotNetZip raises SaveProgress
 * events. ZipOnSaveProgress turns these into progress reports and TaskChanged events, and checks
 * for cancellation, so a cancel throws from inside Save. The constructor empties every
 * collection's package list before anything is written.
 */
using BraviDor.Data.Threading;
using Ionic.Zlib;
using System;
using Ionic.Zip;
using BraviDor.Data;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;
using System.Threading;

namespace BraviDor.UI.Data.Blueprints
{
    /// <summary>
    /// The progress reporter, the token and the event subscribers are marked NonSerialized, so
    /// serializing a zipper carries only the blueprint and the three status strings.
    /// </summary>
    [Serializable]
    public class BluePrintZipper
    {
        private readonly AMBlueprint _blueprint;

        [NonSerialized]
        private AMProgress _progress;

        [NonSerialized]
        private CancellationToken _cancellationToken;

        // Temporary variables for holding progress information, making the code more readable.
        private string _taskStage = "Calculating...";
        /// <summary>
        /// These starting texts stay in place until the first save event overwrites them.
        /// </summary>
        private string _detailedAction = "Preparing...";
        private string _actionItem = "Data object";

        internal BluePrintZipper(AMBlueprint blueprint)
        {
            _blueprint = blueprint;
            // This changes the caller's blueprint object, so its collections carry no packages
            // when it is serialized into the .bin entry.
            ExcludeCollectionPackagesFromBlueprint();
        }

        private void ExcludeCollectionPackagesFromBlueprint()
        {
            _blueprint.Collections.ForEach(c => c.Collection.Packages.Clear());
        }

        public void SaveToZip()
        {
            // The reporter's callback does nothing, so the reports made during the save have no
            // visible effect.
            _progress = new AMProgress(a=>{}); // no progress reporting in this instance
            // A default token can never be cancelled, so the cancellation checks inside the save
            // never throw here.
            _cancellationToken = default(CancellationToken);

            SaveToZip(_progress, _cancellationToken);
        }

        public void SaveToZip(AMProgress amProgress, CancellationToken token)
        {
            // These are kept in fields because ZipOnSaveProgress reads them during zip.Save, so
            // they must be set before Save runs.
            _progress = amProgress;
            _cancellationToken = token;

            _progress.Report("Calculating blueprint size...");
            _cancellationToken.ThrowIfCancellationRequested();

            // ZipFile.Save(path) writes a temporary file beside the blueprint and replaces the
            // blueprint only once the archive is complete, so a cancelled or failed save keeps it.
            using (var zip = new ZipFile())
            {
                zip.CompressionLevel = CompressionLevel.Default;
                // Only entries added to this ZipFile raise these events, and they start once
                // zip.Save is called.
                zip.SaveProgress += ZipOnSaveProgress;
                zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                zip.ParallelDeflateThreshold = -1; //never use parallell deflate, because it causes corruption. BUG in DOTNET library.

                // Nothing is written here; media and files are only registered as entries, and all
                // the reading and compressing happens in zip.Save.
                ZipMedia(zip);
                ZipFiles(zip);

                _progress.Report("Serializing blueprint object...");

                using (Stream memoryStream = new MemoryStream())
                {
                    IFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(memoryStream, _blueprint);
                    // The stream is rewound after serializing so the entry's content starts at the
                    // first byte. The Save call stays inside this using because the entry's data
                    // is read from the stream when the archive is written.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    zip.AddEntry(_blueprint.Name + ".bin", memoryStream);
                    zip.Save(_blueprint.Location);
                }
            }
        }

        private void ZipFiles(ZipFile zip)
        {
            _progress.Report("Compressing files...");

            // Directory.GetFiles below is not recursive, so subfolders of a package's files
            // directory are left out. Packages without an existing directory add nothing.
            foreach (var package in _blueprint.Packages.Where(p => Directory.Exists(p.FilesDirectory)))
            {
                var packageGuid = package.Id;
                var filesInPackage = Directory.GetFiles(package.FilesDirectory);

                // Maintain the same directory structure AMManager uses, for conveniece.
                var packageDirectory = string.Format(@"{0}\{1}", "Files", packageGuid);
                zip.AddFiles(filesInPackage, packageDirectory);
            }
        }

        private void ZipMedia(ZipFile zip)
        {
            // With media export off, the archive gets no Media entries.
            if (!_blueprint.ExportMedia)
                return;

            _progress.Report("Compressing media...");

            foreach (var package in _blueprint.Packages.Where(p => p.MediaStorage != null && p.MediaStorage.MediaInfo != null))
            {
                var packageMedia = package.MediaStorage;
                var mediaDir = packageMedia.GetPathToRevision();
                var parentInfo = new DirectoryInfo(mediaDir).Parent;
                // Media.xml is expected one level above the revision folder. With no parent
                // folder, the path is left empty.
                var mediaInfoFile = parentInfo != null ? parentInfo.FullName + @"\Media.xml" : "";

                if (Directory.Exists(mediaDir))
                {
                    var dirPathInArchive = @"Media/" + packageMedia.MediaInfo.Id + "/" + packageMedia.RevisionNo + @"/";
                    var parentDirPathInArchive = @"Media/" + packageMedia.MediaInfo.Id;

                    // Packages that share a media id and revision map to the same archive path, so
                    // the folder is added only for the first of them.
                    if (zip.Entries.All(entr => entr.FileName != dirPathInArchive))
                    {
                        zip.AddDirectory(mediaDir, dirPathInArchive);
                    }
                    // Media.xml is per media id rather than per revision, so it is added once even
                    // when several revisions of one media are packed.
                    if (zip.Entries.All(entr => entr.FileName != parentDirPathInArchive + @"/Media.xml"))
                    {
                        zip.AddFile(mediaInfoFile, parentDirPathInArchive);
                    }
                }
            }
        }

        /// <summary>
        /// "field:" applies NonSerialized to the event's hidden delegate field, so subscribers are
        /// not written out with the zipper.
        /// </summary>
        [field: NonSerialized()]
        [Browsable(true)]
        public event EventHandler TaskChanged;
        public void OnTaskChanged(TaskChangedEventArgs e)
        {
            if (TaskChanged != null)
            {
                TaskChanged(this, e);
            }
        }
        private void BroadcastUpdate()
        {
            OnTaskChanged(new TaskChangedEventArgs(_taskStage, _detailedAction, _actionItem));
        }
        private void ZipOnSaveProgress(object sender, SaveProgressEventArgs e)
        {
            switch (e.EventType)
            {
                case ZipProgressEventType.Saving_BeforeWriteEntry:
                    // Only the blueprint's own entry ends in .bin, so it is reported as
                    // "Serializing" and every other entry as "Compressing".
                    _detailedAction = Path.GetExtension(e.CurrentEntry.FileName) == ".bin" ? "Serializing" : "Compressing";
                    _actionItem = Path.GetFileName(e.CurrentEntry.FileName);
                    // EntriesSaved counts finished entries. For example, with 2 of 5 saved, the
                    // stage reads "Working on item 3/5".
                    _taskStage = string.Format("Working on item {0}/{1} ", e.EntriesSaved + 1, e.EntriesTotal);

                    BroadcastUpdate();

                    // The count is reset at the start of each entry because the byte counts that
                    // follow are per entry.
                    _progress.CurrentCount = 0;
                    _progress.Report();
                    _cancellationToken.ThrowIfCancellationRequested();
                    break;
                case ZipProgressEventType.Saving_EntryBytesRead:
                    // For example, 250 of 1000 bytes gives 250*100/1000 = 25, shown as "25% ".
                    int percentTotal = (int)(e.BytesTransferred * 100 / e.TotalBytesToTransfer);

                    _progress.CurrentCount = e.BytesTransferred;
                    _progress.TotalCount = e.TotalBytesToTransfer;
                    _progress.Report(string.Format("{0}% ", percentTotal));

                    _cancellationToken.ThrowIfCancellationRequested();
                    break;
                // On completion the status strings are cleared, so listeners get "Complete." with
                // an empty action and item.
                case ZipProgressEventType.Saving_Completed:
                    _taskStage = "Complete.";
                    _detailedAction = "";
                    _actionItem = "";

                    BroadcastUpdate();

                    _progress.Report("Done", true);
                    break;
            }
        }
    }
}
