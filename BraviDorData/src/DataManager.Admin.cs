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
		public DashboardComputer ReadComputerStatus(Guid computerId)
		{
			throw new NotImplementedException();
		}

		public DashboardComputer ReadComputerStatusOpmtimized(Guid computerId)
		{
			throw new NotImplementedException();
		}

		public List<DashboardComputerParamaterData> ReadComputerMetrics(Guid computerGuid)
		{
			throw new NotImplementedException();
		}

		public KeyValuePair<string, DashboardComputerParamaterData> ReadComputerStatusMetricFile(string xmlPath)
		{
			throw new NotImplementedException();
		}

		public MaintenanceStatus ReadCollectionMaintenanceStatus(Guid collectionId)
		{
			throw new NotImplementedException();
		}

		public MaintenanceStatus ReadComputerMaintenanceStatus(Guid collectionId, Guid computerId)
		{
			throw new NotImplementedException();
		}

		public void ResetMaintenance(Guid collectionId)
		{
			throw new NotImplementedException();
		}

		public void SaveNotificationToXml(INotificationAction notificationAction)
		{
			throw new NotImplementedException();
		}

		public List<INotificationAction> ReadNotificationFiles()
		{
			throw new NotImplementedException();
		}

		public void EditFileAsRead(INotificationAction notificationAction)
		{
			throw new NotImplementedException();
		}

	}
}
