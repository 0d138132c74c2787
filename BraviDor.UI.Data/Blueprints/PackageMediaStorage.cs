/*
 * Records which media and which revision of it a package uses, and travels with the serialized
 * blueprint. It can reload its MediaInfo from the manager and resolve the on-disk folder of its
 * revision.
 */
using System;
using BraviDor.Data;

namespace BraviDor.UI.Data.Blueprints
{
    [Serializable]
    public class PackageMediaStorage
    {
        public MediaInfo MediaInfo { get; set; }
        public int RevisionNo { get; set; }

        public PackageMediaStorage()
        {
            // MediaInfo starts as an empty object rather than null.
            MediaInfo = new MediaInfo();
        }

        /// <summary>
        /// Sets the mediaInfo object to the values contained in the package media revision object provided.
        /// </summary>
        /// <param name="packageMediaRevision"></param>
        public void SetMediaInfoFromRevision(MediaRevision packageMediaRevision)
        {
            // The revision number comes straight from the argument, while MediaInfo is read again
            // from the imported media directory of that media id.
            RevisionNo = packageMediaRevision.Revision;
            MediaInfo =
                UIDataController.Controller.Manager.ReadMediaInfo(
                    UIDataController.Controller.Manager.MediaPathResolver.GetImportedMediaDirectoryPath(
                        packageMediaRevision.MediaId), false);
        }

        public bool IsMediaInfoNullOrDefault()
        {
            // True when MediaInfo is null or any of Language, SoftwareName, Vendor or Version is
            // null or empty.
            return (MediaInfo == null ||
                    (String.IsNullOrEmpty(MediaInfo.Language) || String.IsNullOrEmpty(MediaInfo.SoftwareName)
                                                               || String.IsNullOrEmpty(MediaInfo.Vendor) ||
                                                               String.IsNullOrEmpty(MediaInfo.Version)));
        }

        public string GetPathToRevision()
        {
            // The path is built from MediaInfo.Id and RevisionNo, so both must be set before this
            // is called.
            return UIDataController.Controller.Manager.GetPackageMediaRevisionPath(new MediaRevision(MediaInfo.Id, RevisionNo));
        }
    }
}
