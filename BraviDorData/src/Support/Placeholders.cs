using System;
using BraviDor.Data.Types;

namespace BraviDor.Data.FileLocking
{
	public class AMFileLocker
	{
		private readonly DataManager manager;

		public AMFileLocker(DataManager manager)
		{
			this.manager = manager;
		}

		public FileLockMessage RequestLock(IAMObject amObject) => throw new NotImplementedException();

		public void TryLockConditions(IAMObject amObject) => throw new NotImplementedException();

		public void RemoveLock(IAMObject amObject) => throw new NotImplementedException();

		public void RemoveLocks(bool removeAll) => throw new NotImplementedException();
	}
}

namespace BraviDor.Data.MediaConfig
{
	public class MediaPathResolver
	{
		private readonly string centralPath;

		public MediaPathResolver(string centralPath)
		{
			this.centralPath = centralPath;
		}

		public string GetImportedMediaDirectoryPath(Guid mediaId) => throw new NotImplementedException();
	}
}

namespace BraviDor.Data
{
	public class EnvironmentDataManager
	{
		public global::System.Collections.Generic.List<DtapChain> DtapChains { get; } = new global::System.Collections.Generic.List<DtapChain>();

		public static void CopyDirectoryDeep(string sourcePath, string destinationPath) => throw new NotImplementedException();
	}
}
