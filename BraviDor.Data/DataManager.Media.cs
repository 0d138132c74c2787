using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using BraviDor.Data.Threading;
using BraviDor.Data.Types;
using IOFile = System.IO.File;

namespace BraviDor.Data
{
	/// <summary>
	/// Imported files and folders ({AMFileShare}\{EnvironmentId}\config\files\{id}), copies of folder
	/// trees, and the media library of the store (see MediaPathResolver).
	/// </summary>
	public partial class DataManager
	{
		private const string MediaXml = "Media.xml";

		private string ImportedPath(Guid id) => Path.Combine(ConfigFolder("files"), id.ToString());

		/// <summary>
		/// The stored path of an ImportedFile or ImportedFolder value; empty for any other value.
		/// </summary>
		public string GetImportedFileOrFolderPath(IVariable variable)
		{
			switch (variable?.Value)
			{
				case ImportedFile file:
					return file.Path;
				case ImportedFolder folder:
					return folder.Path;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Copies the file into config\files\{new id}. The extension filter is a list of patterns
		/// split by ';', such as "*.msi;*.exe"; an empty filter, "*" or "*.*" lets any file in. A file
		/// that the filter excludes is refused with an ArgumentException. Imported files belong to the
		/// environment, so packageGuid plays no part in the path.
		/// </summary>
		public ImportedFile ImportFile(string localFilePath, string extensionFilter, Guid packageGuid)
		{
			if (!MatchesExtensionFilter(localFilePath, extensionFilter))
			{
				throw new ArgumentException($"{Path.GetFileName(localFilePath)} does not match the filter {extensionFilter}", nameof(localFilePath));
			}
			var importedFile = new ImportedFile { ExtensionFilter = extensionFilter };
			var folder = ImportedPath(importedFile.Id);
			Directory.CreateDirectory(folder);
			importedFile.Path = Path.Combine(folder, Path.GetFileName(localFilePath));
			IOFile.Copy(localFilePath, importedFile.Path);
			return importedFile;
		}

		private static bool MatchesExtensionFilter(string path, string extensionFilter)
		{
			var patterns = (extensionFilter ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToList();
			return patterns.Count == 0 || patterns.Any(p => p == "*" || p == "*.*" || string.Equals(Path.GetExtension(p), Path.GetExtension(path), StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Copies the folder tree into config\files\{new id}, which is the imported folder.
		/// </summary>
		public ImportedFolder ImportFolder(string sourcePath, Guid packageGuid)
		{
			var importedFolder = new ImportedFolder();
			importedFolder.Path = ImportedPath(importedFolder.Id);
			CopyTree(sourcePath, importedFolder.Path, new AMProgress(null), CancellationToken.None);
			return importedFolder;
		}

		/// <summary>
		/// Deletes the stored file or folder of an ImportedFile or ImportedFolder value.
		/// </summary>
		public void DeleteImportedFileOrFolder(IVariable importedVariable)
		{
			switch (importedVariable?.Value)
			{
				case ImportedFile file:
					DeleteImportedFile(file);
					break;
				case ImportedFolder folder:
					DeleteImportedFolder(folder);
					break;
			}
		}

		public void DeleteImportedFolder(ImportedFolder importedFolder) => DeleteFolder(ImportedPath(importedFolder.Id));

		/// <summary>
		/// Deletes config\files\{id}, the folder that holds the file.
		/// </summary>
		public void DeleteImportedFile(ImportedFile importedFile) => DeleteFolder(ImportedPath(importedFile.Id));

		/// <summary>
		/// Copies the folder tree source into destination, overwriting files, and reports each file
		/// copied (CurrentCount of TotalCount files, the copy as Message), then "Done" with IsDone. The
		/// copy runs on the caller's thread, so the returned task is complete once the files are in
		/// place. A cancelled token stops the copy before the next file with an
		/// OperationCanceledException.
		/// </summary>
		public async Task MoveFilesTask(string source, string destination, Action<ProgressInfo> handler, CancellationToken cancellationToken)
		{
			var progress = new AMProgress(handler);
			CopyTree(source, destination, progress, cancellationToken);
			progress.Report("Done", true);
		}

		private static void CopyTree(string source, string destination, AMProgress progress, CancellationToken cancellationToken)
		{
			var files = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
			progress.TotalCount = files.Length;
			Directory.CreateDirectory(destination);
			foreach (var folder in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
			{
				Directory.CreateDirectory(Path.Combine(destination, RelativePath(source, folder)));
			}
			foreach (var file in files)
			{
				cancellationToken.ThrowIfCancellationRequested();
				var target = Path.Combine(destination, RelativePath(source, file));
				IOFile.Copy(file, target, true);
				progress.CurrentCount++;
				progress.Report(target);
			}
		}

		private static string RelativePath(string root, string path) => path.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

		/// <summary>
		/// Every media of the library that has a readable Media.xml, with its revisions.
		/// </summary>
		public List<MediaInfo> ReadMedia()
		{
			var mediaPath = MediaPathResolver.MediaPath;
			if (!Directory.Exists(mediaPath)) return new List<MediaInfo>();
			return Directory.GetDirectories(mediaPath).OrderBy(d => d).Select(d => ReadMediaInfo(d, true)).Where(m => m != null).ToList();
		}

		/// <summary>
		/// The media of the folder's Media.xml, null without one; with readRevisions, each subfolder
		/// named by a number is a revision.
		/// </summary>
		public MediaInfo ReadMediaInfo(string mediaInfoXmlDir, bool readRevisions)
		{
			var element = LoadFile(Path.Combine(mediaInfoXmlDir, MediaXml));
			if (element == null) return null;
			var media = new MediaInfo
			{
				Id = ReadGuid(element, "Id"),
				SoftwareName = (string)element.Attribute("SoftwareName"),
				Vendor = (string)element.Attribute("Vendor"),
				Version = (string)element.Attribute("Version"),
				Language = (string)element.Attribute("Language")
			};
			if (readRevisions)
			{
				media.Revisions.AddRange(Directory.GetDirectories(mediaInfoXmlDir)
					.Select(d => int.TryParse(Path.GetFileName(d), out var revision) ? revision : (int?)null)
					.Where(r => r.HasValue)
					.OrderBy(r => r)
					.Select(r => new MediaRevision(media.Id, r.Value)));
			}
			return media;
		}

		/// <summary>
		/// The media folder (…\{mediaId}) of a path that lies in one of the media's revisions
		/// (…\{mediaId}\{revision}[\…]), in the library or in a copy of its layout; empty otherwise.
		/// </summary>
		public string GetMediaFolder(MediaInfo mediaInfo, string pathToRevision)
		{
			var revisionFolder = GetRevisionFolder(mediaInfo.Id, pathToRevision);
			return revisionFolder.Length == 0 ? string.Empty : Path.GetDirectoryName(revisionFolder);
		}

		/// <summary>
		/// The revision folder (…\{mediaId}\{revision}) of a path that lies in it; empty when the
		/// path lies in no revision of the media.
		/// </summary>
		public string GetRevisionFolder(Guid mediaId, string pathToRevision)
		{
			for (var folder = new DirectoryInfo(pathToRevision); folder.Parent != null; folder = folder.Parent)
			{
				if (int.TryParse(folder.Name, out _) && string.Equals(folder.Parent.Name, mediaId.ToString(), StringComparison.OrdinalIgnoreCase))
				{
					return folder.FullName;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Deletes the media folder with Media.xml and all its revisions.
		/// </summary>
		public void DeleteMedia(MediaInfo media) => DeleteFolder(MediaPathResolver.GetImportedMediaDirectoryPath(media.Id));

		/// <summary>
		/// Deletes the revision's folder and takes the revision out of media.Revisions.
		/// </summary>
		public void DeleteRevision(MediaInfo media, int revisionNo)
		{
			DeleteFolder(GetPackageMediaRevisionPath(new MediaRevision(media.Id, revisionNo)));
			media.Revisions.RemoveAll(r => r.Revision == revisionNo);
		}

		/// <summary>
		/// {media}\{mediaId}\{revision}
		/// </summary>
		public string GetPackageMediaRevisionPath(MediaRevision revision) => Path.Combine(MediaPathResolver.GetImportedMediaDirectoryPath(revision.MediaId), revision.Revision.ToString());

		/// <summary>
		/// Writes the media's Media.xml and makes a folder for each of its revisions that has none;
		/// false when the library cannot be written.
		/// </summary>
		public bool UpdateMedia(MediaInfo mediaInfo)
		{
			var folder = MediaPathResolver.GetImportedMediaDirectoryPath(mediaInfo.Id);
			try
			{
				SaveFile(folder, MediaXml, new XElement("Media",
					new XAttribute("Id", mediaInfo.Id),
					new XAttribute("SoftwareName", mediaInfo.SoftwareName ?? string.Empty),
					new XAttribute("Vendor", mediaInfo.Vendor ?? string.Empty),
					new XAttribute("Version", mediaInfo.Version ?? string.Empty),
					new XAttribute("Language", mediaInfo.Language ?? string.Empty)));
				mediaInfo.Revisions.ForEach(r => Directory.CreateDirectory(Path.Combine(folder, r.Revision.ToString())));
				return true;
			}
			catch (IOException)
			{
				return false;
			}
			catch (UnauthorizedAccessException)
			{
				return false;
			}
		}

		/// <summary>
		/// Points the library at another folder by rewriting {central}\MediaConfig.xml.
		/// </summary>
		public void ChangeConfigurationXmlPath(string newMediaPath) => MediaPathResolver.ChangeMediaPath(newMediaPath);
	}
}
