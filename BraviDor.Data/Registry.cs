using Microsoft.Win32;

namespace BraviDor.Data
{
	/// <summary>
	/// The settings of this installation, kept under HKEY_LOCAL_MACHINE\SOFTWARE\BraviDor: the central
	/// store (CentralPath), the local folder (LocalPath) and the default environment id (Environment).
	/// </summary>
	public static class Registry
	{
		public const string KeyPath = @"SOFTWARE\BraviDor";

		public static string GetCentralPath() => GetValue("CentralPath");

		public static string GetLocalPath() => GetValue("LocalPath");

		public static string GetAMEnvironment() => GetValue("Environment");

		private static string GetValue(string name)
		{
			using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(KeyPath))
			{
				return key?.GetValue(name) as string ?? string.Empty;
			}
		}
	}
}
