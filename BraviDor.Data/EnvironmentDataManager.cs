using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace BraviDor.Data
{
	/// <summary>
	/// The DTAP chains of the central store ({central}\DtapChains.xml), each environment with the name
	/// and type of its {central}\{id}\config\Environment.xml.
	/// </summary>
	public class EnvironmentDataManager
	{
		/// <summary>
		/// Reads the chains; a store without DtapChains.xml has none.
		/// </summary>
		public EnvironmentDataManager()
		{
			var central = Registry.GetCentralPath();
			var path = Path.Combine(central, "DtapChains.xml");
			if (!File.Exists(path)) return;
			foreach (var element in XElement.Load(path).Elements("DtapChain"))
			{
				var chain = new DtapChain { Id = (Guid)element.Attribute("Id"), Name = (string)element.Attribute("Name") };
				foreach (var environment in element.Elements("Environment"))
				{
					chain.Environments.Add(ReadEnvironment(central, (Guid)environment.Attribute("Id")));
				}
				DtapChains.Add(chain);
			}
		}

		public List<DtapChain> DtapChains { get; } = new List<DtapChain>();

		/// <summary>
		/// Copies the files of sourcePath and of all its subfolders into destinationPath, overwriting
		/// the files that are there.
		/// </summary>
		public static void CopyDirectoryDeep(string sourcePath, string destinationPath)
		{
			Directory.CreateDirectory(destinationPath);
			foreach (var file in Directory.GetFiles(sourcePath))
			{
				File.Copy(file, Path.Combine(destinationPath, Path.GetFileName(file)), true);
			}
			foreach (var folder in Directory.GetDirectories(sourcePath))
			{
				CopyDirectoryDeep(folder, Path.Combine(destinationPath, Path.GetFileName(folder)));
			}
		}

		/// <summary>
		/// The environment's id, name and type as DataManager.ReadEnvironment reads them, without its
		/// contents.
		/// </summary>
		private static Environment ReadEnvironment(string central, Guid id)
		{
			var path = Path.Combine(central, id.ToString(), "config", "Environment.xml");
			var environment = new Environment { Id = id };
			DataManager.ReadEnvironmentFile(environment, File.Exists(path) ? XElement.Load(path) : null);
			return environment;
		}
	}
}
