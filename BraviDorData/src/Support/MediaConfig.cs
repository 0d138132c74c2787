using System;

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
