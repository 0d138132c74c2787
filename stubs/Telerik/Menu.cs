// Stand-in for Telerik.WinControls.UI.RadDropDownMenu and RadMenuItem (commercial, not available here): only the
// members BraviDor.UI.Entities calls. The menu is shown as a plain System.Windows.Forms.ContextMenuStrip.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
	public class RadDropDownMenu
	{
		public event CancelEventHandler DropDownOpening;

		public RadItemOwnerCollection Items { get; } = new RadItemOwnerCollection();

		/// <summary>
		/// Stand-in only: the strip built by the last Show that was not cancelled (null before that), so a test can
		/// read the shown item texts and Enabled states.
		/// </summary>
		public ContextMenuStrip LastShownStrip { get; private set; }

		/// <summary>
		/// Raises DropDownOpening; unless it is cancelled, builds a ContextMenuStrip from Items and shows it at
		/// location, given in the client coordinates of control.
		/// </summary>
		public void Show(Control control, Point location)
		{
			CancelEventArgs e = new CancelEventArgs();
			this.DropDownOpening?.Invoke(this, e);
			if (e.Cancel)
			{
				return;
			}

			ContextMenuStrip strip = new ContextMenuStrip();
			foreach (RadItem item in this.Items)
			{
				strip.Items.Add(new ToolStripMenuItem(item.Text) { Enabled = item.Enabled });
			}

			this.LastShownStrip?.Dispose();
			this.LastShownStrip = strip;
			strip.Show(control, location);
		}
	}

	public class RadMenuItem : RadItem
	{
		public RadMenuItem(string text)
		{
			this.Text = text;
		}
	}
}
