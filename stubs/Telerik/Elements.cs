// Stand-in for Telerik.WinControls (commercial, not available here): only the members BraviDor.UI.Entities calls.
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Telerik.WinControls
{
	public class RadElement
	{
		/// <summary>The tree of the control that hosts this element; null until the element is attached.</summary>
		public ComponentThemableElementTree ElementTree { get; internal set; }
	}

	public class ComponentThemableElementTree
	{
		internal ComponentThemableElementTree(Control control)
		{
			this.Control = control;
		}

		public Control Control { get; }
	}

	public class RadItem : RadElement
	{
		public bool Enabled { get; set; } = true;

		public string Text { get; set; }
	}

	public class RadItemOwnerCollection : Collection<RadItem>
	{
	}
}
