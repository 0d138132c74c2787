namespace BraviDor.UI.Data
{
	/// <summary>
	/// The one data manager that the UI shares, on the default environment.
	/// </summary>
	public class UIDataController
	{
		private static UIDataController controller;

		public static UIDataController Controller => controller ?? (controller = new UIDataController());

		public IBraviDorDataManager Manager { get; }

		public BraviDor.Data.Environment Environment => Manager.Environment;

		private UIDataController()
		{
			Manager = new AMUIDataManager();
		}
	}
}
