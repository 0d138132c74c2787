using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BraviDor.Data.Maintenance;
using IOFile = System.IO.File;

namespace BraviDor.Data
{
	public partial class DataManager
	{
		/// <summary>
		/// The computer of the environment with the parameters of its status files; null when the
		/// environment has no such computer.
		/// </summary>
		public DashboardComputer ReadComputerStatus(Guid computerId)
		{
			var computer = Environment.Computers.FirstOrDefault(c => c.Id == computerId);
			if (computer == null) return null;
			return new DashboardComputer { Id = computer.Id, Name = computer.Name, Parameters = ReadComputerMetrics(computerId) };
		}

		/// <summary>
		/// Same result as ReadComputerStatus: a computer keeps one status file per parameter, so there
		/// is no older file to skip.
		/// </summary>
		public DashboardComputer ReadComputerStatusOptimized(Guid computerId)
		{
			return ReadComputerStatus(computerId);
		}

		/// <summary>
		/// The parameters of the computer's status files, by name
		/// ({central}\{environmentId}\monitoring\systems\{computerId}\{parameterName}.xml); none when its
		/// agent has written none.
		/// </summary>
		public List<DashboardComputerParamaterData> ReadComputerMetrics(Guid computerGuid)
		{
			var folder = Path.Combine(AMFileShare, EnvironmentId.ToString(), "monitoring", "systems", computerGuid.ToString());
			if (!Directory.Exists(folder)) return new List<DashboardComputerParamaterData>();
			return Directory.GetFiles(folder, "*.xml").Select(path => ReadComputerStatusMetricFile(path).Value).OrderBy(p => p.Name).ToList();
		}

		/// <summary>
		/// Reads one status file, &lt;Parameter Name=".." Value=".." Time=".."/&gt;, keyed by the
		/// parameter's name. A file that its writer holds open throws IOException.
		/// </summary>
		public KeyValuePair<string, DashboardComputerParamaterData> ReadComputerStatusMetricFile(string xmlPath)
		{
			using (var stream = new FileStream(xmlPath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				var parameter = XElement.Load(stream);
				var data = new DashboardComputerParamaterData
				{
					Name = (string)parameter.Attribute("Name"),
					Value = (string)parameter.Attribute("Value"),
					Time = (DateTime)parameter.Attribute("Time")
				};
				return new KeyValuePair<string, DashboardComputerParamaterData>(data.Name, data);
			}
		}

		/// <summary>
		/// The maintenance status files of the collection's computers
		/// ({central}\{environmentId}\monitoring\maintenance\{collectionId}\{computerId}.xml).
		/// </summary>
		public MaintenanceStatus ReadCollectionMaintenanceStatus(Guid collectionId)
		{
			var status = new MaintenanceStatus { CollectionId = collectionId };
			var folder = MaintenanceFolder(collectionId);
			if (Directory.Exists(folder))
			{
				status.Computers.AddRange(Directory.GetFiles(folder, "*.xml").Select(ReadComputerMaintenance));
			}
			return status;
		}

		/// <summary>
		/// The maintenance status file of one computer of the collection; no entry when it has none.
		/// </summary>
		public MaintenanceStatus ReadComputerMaintenanceStatus(Guid collectionId, Guid computerId)
		{
			var status = new MaintenanceStatus { CollectionId = collectionId };
			var path = Path.Combine(MaintenanceFolder(collectionId), $"{computerId}.xml");
			if (IOFile.Exists(path))
			{
				status.Computers.Add(ReadComputerMaintenance(path));
			}
			return status;
		}

		/// <summary>
		/// Deletes the maintenance status files of the collection's computers.
		/// </summary>
		public void ResetMaintenance(Guid collectionId)
		{
			var folder = MaintenanceFolder(collectionId);
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// Writes {central}\{environmentId}\notifications\{id}.xml, replacing an earlier save.
		/// </summary>
		public void SaveNotificationToXml(INotificationAction notificationAction)
		{
			Directory.CreateDirectory(NotificationsFolder);
			new XElement("Notification",
				new XAttribute("Id", notificationAction.Id),
				new XAttribute("Title", notificationAction.Title ?? string.Empty),
				new XAttribute("Message", notificationAction.Message ?? string.Empty),
				new XAttribute("Time", notificationAction.Time),
				new XAttribute("IsRead", notificationAction.IsRead)).Save(NotificationFile(notificationAction.Id));
		}

		/// <summary>
		/// All saved notifications, read or not, oldest first.
		/// </summary>
		public List<INotificationAction> ReadNotificationFiles()
		{
			if (!Directory.Exists(NotificationsFolder)) return new List<INotificationAction>();
			return Directory.GetFiles(NotificationsFolder, "*.xml")
				.Select(path => XElement.Load(path))
				.Select(n => new NotificationAction
				{
					Id = (Guid)n.Attribute("Id"),
					Title = (string)n.Attribute("Title"),
					Message = (string)n.Attribute("Message"),
					Time = (DateTime)n.Attribute("Time"),
					IsRead = (bool)n.Attribute("IsRead")
				})
				.OrderBy(n => n.Time)
				.ToList<INotificationAction>();
		}

		/// <summary>
		/// Marks the saved notification, and the given one, as read.
		/// </summary>
		public void EditFileAsRead(INotificationAction notificationAction)
		{
			var path = NotificationFile(notificationAction.Id);
			var notification = XElement.Load(path);
			notification.SetAttributeValue("IsRead", true);
			notification.Save(path);
			notificationAction.IsRead = true;
		}

		private string MaintenanceFolder(Guid collectionId) => Path.Combine(AMFileShare, EnvironmentId.ToString(), "monitoring", "maintenance", collectionId.ToString());

		private string NotificationsFolder => Path.Combine(AMFileShare, EnvironmentId.ToString(), "notifications");

		private string NotificationFile(Guid id) => Path.Combine(NotificationsFolder, $"{id}.xml");

		/// <summary>
		/// A maintenance status file, &lt;Maintenance State=".." Time=".."/&gt;, named by its computer's id.
		/// </summary>
		private static ComputerMaintenance ReadComputerMaintenance(string path)
		{
			var maintenance = XElement.Load(path);
			return new ComputerMaintenance
			{
				ComputerId = Guid.Parse(Path.GetFileNameWithoutExtension(path)),
				State = (string)maintenance.Attribute("State"),
				Time = (DateTime)maintenance.Attribute("Time")
			};
		}
	}
}
