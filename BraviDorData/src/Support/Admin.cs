using System;
using System.Collections.Generic;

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
