using System;
using System.Collections.Generic;
using BraviDor.Data.ErrorHandling;
using BraviDor.Data.FileLocking;
using BraviDor.Data.MediaConfig;

namespace BraviDor.Data
{
	/// <summary>
	/// Reads and writes one environment of the central store ({AMFileShare}\{EnvironmentId}\config).
	/// </summary>
	public partial class DataManager
	{
		/// <summary>
		/// The registry's default environment on the registry's central store.
		/// </summary>
		public DataManager() : this(string.Empty, ParseEnvironmentId(Registry.GetAMEnvironment()))
		{
		}

		/// <summary>
		/// An empty centralPath means the registry's central store.
		/// </summary>
		public DataManager(Guid environmentId, string centralPath) : this(centralPath, environmentId)
		{
		}

		public DataManager(string centralPath, Guid environmentId)
		{
			AMFileShare = string.IsNullOrEmpty(centralPath) ? Registry.GetCentralPath() : centralPath;
			EnvironmentId = environmentId;
			Environment = new Environment { Id = environmentId };
			MediaPathResolver = new MediaPathResolver(AMFileShare);
			AMFileLocker = new AMFileLocker(this);
			ReadEnvironment(environmentId, true);
		}

		public Environment Environment { get; }

		public MediaPathResolver MediaPathResolver { get; }

		public List<CorruptedXml> CorruptedXmlFiles { get; } = new List<CorruptedXml>();

		/// <summary>
		/// The root of the central store.
		/// </summary>
		public string AMFileShare { get; }

		public Guid EnvironmentId { get; private set; }

		public AMFileLocker AMFileLocker { get; }

		private static Guid ParseEnvironmentId(string id) => Guid.TryParse(id, out var guid) ? guid : Guid.Empty;
	}
}
