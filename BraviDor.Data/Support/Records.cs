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
