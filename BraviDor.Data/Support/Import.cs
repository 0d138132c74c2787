using System;
using System.Collections.Generic;

namespace BraviDor.Data.Types.Import
{
	/// <summary>
	/// What an export archive holds, read from its manifest: its packages, layers, collections and
	/// imported files (id and name each), and whether media is in it.
	/// </summary>
	public class ImportInfo
	{
		public Dictionary<Guid, string> Packages { get; } = new Dictionary<Guid, string>();

		public Dictionary<Guid, string> Layers { get; } = new Dictionary<Guid, string>();

		public Dictionary<Guid, string> Collections { get; } = new Dictionary<Guid, string>();

		public Dictionary<Guid, string> Files { get; } = new Dictionary<Guid, string>();

		public bool IncludesMedia { get; set; }
	}
}
