using System;
using System.Collections.Generic;

namespace BraviDor.Data.Auditing
{
	public enum ChangeType
	{
		Add,
		Edit,
		Delete,
		Copy,
		Import
	}

	/// <summary>
	/// One change to an object of the environment, by whom and when.
	/// </summary>
	public class AuditingRecord
	{
		public Guid ObjectId { get; set; }

		public string ObjectName { get; set; }

		public string ObjectType { get; set; }

		public ChangeType ChangeType { get; set; }

		public string Comment { get; set; }

		public string UserName { get; set; }

		public DateTime Time { get; set; }
	}
}

namespace BraviDor.Data.ErrorHandling
{
	/// <summary>
	/// A file of the store that could not be read, with the reason.
	/// </summary>
	public class CorruptedXml
	{
		public string Path { get; set; }

		public string Message { get; set; }
	}
}

namespace BraviDor.Data.Types.Import
{
	/// <summary>
	/// What an export archive holds, read from its manifest.
	/// </summary>
	public class ImportInfo
	{
	}
}

namespace BraviDor.Data.Maintenance
{
	/// <summary>
	/// What the maintenance status files of a collection's computers say.
	/// </summary>
	public class MaintenanceStatus
	{
	}
}

namespace BraviDor.Data
{
	/// <summary>
	/// The status of a managed computer, read from the files its agent writes.
	/// </summary>
	public class DashboardComputer
	{
	}

	/// <summary>
	/// One status parameter of a managed computer.
	/// </summary>
	public class DashboardComputerParamaterData
	{
	}

	/// <summary>
	/// A notification shown to the user, kept until it is read.
	/// </summary>
	public interface INotificationAction
	{
	}
}
