// Stand-in for BraviDor.Utilities.Net.SmbConnection, the Windows network-share login (WNetAddConnection2), which has
// no counterpart here. An admin share is a local folder here (under MONO_IOMAP=all \\host\share reaches /host/share),
// so no login is done: only the arguments are checked.
using System;
using System.Net;

namespace BraviDor.Utilities.Net
{
	public class SmbConnection : IDisposable
	{
		public SmbConnection(string path, NetworkCredential credentials)
		{
			if (path == null)
			{
				throw new ArgumentNullException(nameof(path));
			}

			if (credentials == null)
			{
				throw new ArgumentNullException(nameof(credentials));
			}

			if (path.Length == 0)
			{
				throw new ArgumentException("The share path is empty.", nameof(path));
			}
		}

		public void Dispose()
		{
		}
	}
}
