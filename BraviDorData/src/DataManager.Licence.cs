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
		public LicenseInfo ReadLicense(string path)
		{
			throw new NotImplementedException();
		}

		public LicenseInfo TryGetLicense()
		{
			throw new NotImplementedException();
		}

		public void CheckLicenseGracePeriod()
		{
			throw new NotImplementedException();
		}

	}
}
