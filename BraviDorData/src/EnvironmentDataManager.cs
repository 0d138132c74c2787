using System;
using System.Collections.Generic;

namespace BraviDor.Data
{
	public class EnvironmentDataManager
	{
		public List<DtapChain> DtapChains { get; } = new List<DtapChain>();

		public static void CopyDirectoryDeep(string sourcePath, string destinationPath) => throw new NotImplementedException();
	}
}
