using System;
using System.IO;
using BraviDor.Data;

namespace BraviDor.Tests
{
	/// <summary>
	/// The central store of this test run: a temporary folder that the registry settings point at.
	/// DefaultEnvironmentId is the registry's default environment (UIDataController's); every other
	/// test opens an environment of its own with NewEnvironmentId.
	/// </summary>
	public static class TestStore
	{
		public static readonly string Central = Path.Combine(Path.GetTempPath(), "bravidor-tests-" + Guid.NewGuid().ToString("N"));

		public static readonly Guid DefaultEnvironmentId = Guid.NewGuid();

		static TestStore()
		{
			Directory.CreateDirectory(Central);
			using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Registry.KeyPath))
			{
				key.SetValue("CentralPath", Central);
				key.SetValue("LocalPath", Path.Combine(Central, "local"));
				key.SetValue("Environment", DefaultEnvironmentId.ToString());
			}
		}

		/// <summary>
		/// Points the registry at the test store and gives a new environment id.
		/// </summary>
		public static Guid NewEnvironmentId() => Guid.NewGuid();

		/// <summary>
		/// A new folder under the test store.
		/// </summary>
		public static string NewFolder()
		{
			var path = Path.Combine(Central, "work", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
