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
		public ImportInfo ReadImportManifest(string inputPath)
		{
			throw new NotImplementedException();
		}

		public Task ImportPackageAsync(string packageArchivePath, List<string> fileList, string packageIdString, string packageCategoryId, AMProgress progress, CancellationToken cancellationToken, bool includeMedia)
		{
			throw new NotImplementedException();
		}

		public Task ImportLayersAsync(string archivePath, List<string> layerList, List<string> packageList, List<string> fileList, AMProgress progress, CancellationToken cancellationToken, bool includeMedia)
		{
			throw new NotImplementedException();
		}

		public Task ImportCollectionAsync(string archivePath, Guid collectionId, Guid parentCollectionId, List<string> layerList, List<string> packageList, List<string> fileList, AMProgress progress, CancellationToken cancellationToken, bool includeMedia)
		{
			throw new NotImplementedException();
		}

		public void ExportData(object exportItem, string outputPath, CancellationToken token, bool includeMedia, AMProgress handler)
		{
			throw new NotImplementedException();
		}

		public void CopyAmObject(IAMObject amObject, string nameOfCopy, Guid idOfCopy, params object[] parameters)
		{
			throw new NotImplementedException();
		}

		public Task CopyAmObjecTask(IAMObject amObject, string nameOfCopy, Guid idOfCopy, AMProgress amProgress, CancellationToken cancellationToken, params object[] parameters)
		{
			throw new NotImplementedException();
		}

	}
}
