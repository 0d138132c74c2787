using System;
using System.IO;
using System.Linq;
using BraviDor.Data;
using BraviDor.Logging;
using BraviDor.UI.Data;

namespace BraviDor.Example
{
	/// <summary>
	/// Does the caller's part: points the registry at the central folder given as its argument, opens
	/// the environment, stores a package category, a package with a global variable, a layer and a
	/// collection (once), prints the navigation menu and writes one log line.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length == 0 || string.IsNullOrWhiteSpace(args[0]))
			{
				Console.Error.WriteLine("usage: Example.exe <central folder>");
				return 2;
			}

			var central = Path.GetFullPath(args[0]);
			Directory.CreateDirectory(central);
			// The environment is the one already in the folder, so a second run opens it again.
			var environmentId = Directory.GetDirectories(central).Select(d => Guid.TryParse(Path.GetFileName(d), out var id) ? id : Guid.Empty).FirstOrDefault(id => id != Guid.Empty);
			if (environmentId == Guid.Empty) environmentId = Guid.NewGuid();
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(BraviDor.Data.Registry.KeyPath))
			{
				key.SetValue("CentralPath", central);
				key.SetValue("LocalPath", Path.Combine(central, "local"));
				key.SetValue("Environment", environmentId.ToString());
			}

			var manager = UIDataController.Controller.Manager;
			var environment = UIDataController.Controller.Environment;
			manager.CheckFilesStructure();
			if (!environment.Packages.Any(p => p.Name == "Text editor"))
			{
				var category = new PackageCategory { Name = "Tools" };
				manager.AddPackageCategory(category);
				var package = new Package { Name = "Text editor", PackageCategory = category };
				manager.AddPackage(package);
				manager.AddVariable(new Variable { ParentId = package.Id, Name = "InstallDir", FriendlyName = "Install folder", Value = @"C:\Tools\Editor", VariableScope = new VariableScope { IsGlobal = true } });
				var layer = new Layer { Name = "Base software" };
				layer.Packages.Add(new LayerPackage(package, 1));
				manager.AddLayer(layer);
				var collection = new Collection { Name = "Office computers" };
				collection.Layers.Add(new CollectionLayer(layer, 1));
				manager.AddCollection(collection);
			}
			manager.ReadEnvironment(environmentId);

			Console.WriteLine($"Environment {environmentId} in {central}");
			using (var reader = new AMMenuReader())
			{
				foreach (var item in reader.CreateRootMenu().Items)
				{
					Print(item, 0);
				}
			}
			foreach (var variable in environment.Variables)
			{
				Console.WriteLine($"Global variable {variable.FriendlyName} = {variable.Value}");
			}

			var logPath = Path.Combine(central, "example.log");
			new FileLogger(logPath).WriteToLog($"Example opened environment {environmentId}");
			Console.WriteLine($"Logged to {logPath}");
			return 0;
		}

		private static void Print(AMMenuItem item, int depth)
		{
			Console.WriteLine($"{new string(' ', depth * 2)}{item.Title}");
			item.SubItems.ForEach(i => Print(i, depth + 1));
		}
	}
}
