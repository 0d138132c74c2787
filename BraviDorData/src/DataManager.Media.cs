using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraviDor.Data.Auditing;
using BraviDor.Data.ErrorHandling;
using BraviDor.Data.FileLocking;
using BraviDor.Data.Licensing;
using BraviDor.Data.Maintenance;
using BraviDor.Data.MediaConfig;
using BraviDor.Data.Threading;
using BraviDor.Data.Types;
using BraviDor.Data.Types.Import;
using File = BraviDor.Data.Types.File;

namespace BraviDor.Data
{
	public partial class DataManager
	{
		public string GetImportedFileOrFolderPath(IVariable variable)
		{
			throw new NotImplementedException();
		}

		public ImportedFile ImportFile(string localFilePath, string extensionFilter, Guid packageGuid)
		{
			throw new NotImplementedException();
		}

		public ImportedFolder ImportFolder(string sourcePath, Guid packageGuid)
		{
			throw new NotImplementedException();
		}

		public void DeleteImportedFileOrFolder(IVariable importedVariable)
		{
			throw new NotImplementedException();
		}

		public void DeleteImportedFolder(ImportedFolder importedFolder)
		{
			throw new NotImplementedException();
		}

		public void DeleteImportedFile(ImportedFile importedFile)
		{
			throw new NotImplementedException();
		}

		public Task MoveFilesTask(string source, string destination, Action<ProgressInfo> handler, CancellationToken cancellationToken)
		{
			throw new NotImplementedException();
		}

		public List<MediaInfo> ReadMedia()
		{
			throw new NotImplementedException();
		}

		public MediaInfo ReadMediaInfo(string mediaInfoXmlDir, bool readRevisions)
		{
			throw new NotImplementedException();
		}

		public string GetMediaFolder(MediaInfo mediaInfo, string pathToRevision)
		{
			throw new NotImplementedException();
		}

		public string GetRevisionFolder(Guid mediaId, string pathToRevision)
		{
			throw new NotImplementedException();
		}

		public void DeleteMedia(MediaInfo media)
		{
			throw new NotImplementedException();
		}

		public void DeleteRevision(MediaInfo media, int revisionNo)
		{
			throw new NotImplementedException();
		}

		public string GetPackageMediaRevisionPath(MediaRevision revision)
		{
			throw new NotImplementedException();
		}

		public bool UpdateMedia(MediaInfo mediaInfo)
		{
			throw new NotImplementedException();
		}

		public void ChangeConfigurationXmlPath(string newMediaPath)
		{
			throw new NotImplementedException();
		}

	}
}
