using System;
using System.Collections.Generic;

namespace BraviDor.Data.Maintenance
{
	/// <summary>
	/// What the maintenance status files of a collection's computers say.
	/// </summary>
	public class MaintenanceStatus
	{
		public Guid CollectionId { get; set; }

		/// <summary>
		/// One entry per status file of the collection.
		/// </summary>
		public List<ComputerMaintenance> Computers { get; } = new List<ComputerMaintenance>();
	}

	/// <summary>
	/// One computer's maintenance status file: the state its agent reported, and when.
	/// </summary>
	public class ComputerMaintenance
	{
		public Guid ComputerId { get; set; }

		public string State { get; set; }

		public DateTime Time { get; set; }
	}
}

namespace BraviDor.Data
{
	/// <summary>
	/// The status of a managed computer, read from the files its agent writes.
	/// </summary>
	public class DashboardComputer
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		public List<DashboardComputerParamaterData> Parameters { get; set; }
	}

	/// <summary>
	/// One status parameter of a managed computer.
	/// </summary>
	public class DashboardComputerParamaterData
	{
		public string Name { get; set; }

		public string Value { get; set; }

		public DateTime Time { get; set; }
	}

	/// <summary>
	/// A notification shown to the user, kept until it is read.
	/// </summary>
	public interface INotificationAction
	{
		Guid Id { get; }

		string Title { get; }

		string Message { get; }

		DateTime Time { get; }

		bool IsRead { get; set; }
	}

	public class NotificationAction : INotificationAction
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Title { get; set; }

		public string Message { get; set; }

		public DateTime Time { get; set; } = DateTime.Now;

		public bool IsRead { get; set; }
	}
}
