// Stand-in for Telerik.WinControls.UI.RadTreeView and its elements (commercial, not available here): only the
// members BraviDor.UI.Entities calls, plus a flat list of nodes drawn one per row so the tree can be driven in a test.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
	public class RadTreeView : Control
	{
		private const int WM_CONTEXTMENU = 0x007B;

		private RadTreeViewElement treeViewElement;
		private RadTreeNode selectedNode;

		public RadTreeView()
		{
			this.Nodes = new RadTreeNodeCollection(this);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			this.BackColor = SystemColors.Window;
		}

		public virtual string ThemeClassName
		{
			get
			{
				return this.GetType().FullName;
			}
		}

		/// <summary>The element, built once through CreateTreeViewElement on first use.</summary>
		public RadTreeViewElement TreeViewElement
		{
			get
			{
				if (this.treeViewElement == null)
				{
					RadTreeViewElement element = this.CreateTreeViewElement();
					element.ElementTree = new ComponentThemableElementTree(this);
					this.treeViewElement = element;
				}

				return this.treeViewElement;
			}
		}

		/// <summary>The nodes, one row each from the top; row i spans y = i * ItemHeight up to (i + 1) * ItemHeight.</summary>
		public RadTreeNodeCollection Nodes { get; }

		public int ItemHeight { get; set; } = 20;

		/// <summary>The current node, or null; it must belong to this tree.</summary>
		public RadTreeNode SelectedNode
		{
			get
			{
				return this.selectedNode;
			}
			set
			{
				if ((value != null) && (value.TreeView != this))
				{
					throw new ArgumentException("The node does not belong to this tree.", nameof(value));
				}

				this.selectedNode = value;
				this.Invalidate();
			}
		}

		protected override Size DefaultSize
		{
			get
			{
				return new Size(150, 250);
			}
		}

		/// <summary>Stand-in only: runs OnMouseDown as a real mouse press would.</summary>
		public void PerformMouseDown(MouseEventArgs e)
		{
			this.OnMouseDown(e);
		}

		/// <summary>Stand-in only: the context-menu request a right mouse-up at location (client coordinates) makes.</summary>
		public void PerformContextMenu(Point location)
		{
			this.TreeViewElement.CallProcessContextMenu(location);
		}

		protected virtual RadTreeViewElement CreateTreeViewElement()
		{
			return new RadTreeViewElement();
		}

		internal RadTreeNode NodeAt(Point location)
		{
			if ((location.X < 0) || (location.X >= this.Width) || (location.Y < 0) || (this.ItemHeight <= 0))
			{
				return null;
			}

			int index = location.Y / this.ItemHeight;
			return (index < this.Nodes.Count) ? this.Nodes[index] : null;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.Focus();
			this.TreeViewElement.CallProcessMouseDown(e);
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Right)
			{
				this.PerformContextMenu(e.Location);
			}
		}

		/// <summary>The menu key and Shift+F10 request the menu at the current node's row (or the top left).</summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if ((e.KeyCode == Keys.Apps) || (e.KeyData == (Keys.Shift | Keys.F10)))
			{
				int index = (this.selectedNode != null) ? this.Nodes.IndexOf(this.selectedNode) : 0;
				this.PerformContextMenu(new Point(1, (index * this.ItemHeight) + (this.ItemHeight / 2)));
				e.Handled = true;
			}
		}

		/// <summary>
		/// WM_CONTEXTMENU is dropped: the mouse-up and key handlers above already asked the element, and the base
		/// control would show ContextMenuStrip a second time.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_CONTEXTMENU)
			{
				return;
			}

			base.WndProc(ref m);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			for (int i = 0; i < this.Nodes.Count; i++)
			{
				RadTreeNode node = this.Nodes[i];
				Rectangle row = new Rectangle(0, i * this.ItemHeight, this.ClientSize.Width, this.ItemHeight);
				Color foreColor = this.ForeColor;
				if (node.Current)
				{
					e.Graphics.FillRectangle(SystemBrushes.Highlight, row);
					foreColor = SystemColors.HighlightText;
				}

				TextRenderer.DrawText(e.Graphics, node.Text, this.Font, row, foreColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
			}
		}
	}

	public class RadTreeNodeCollection : Collection<RadTreeNode>
	{
		private readonly RadTreeView owner;

		internal RadTreeNodeCollection(RadTreeView owner)
		{
			this.owner = owner;
		}

		protected override void InsertItem(int index, RadTreeNode item)
		{
			if (item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			base.InsertItem(index, item);
			item.TreeView = this.owner;
			this.owner.Invalidate();
		}

		protected override void SetItem(int index, RadTreeNode item)
		{
			this.Detach(this[index]);
			base.SetItem(index, item);
			item.TreeView = this.owner;
			this.owner.Invalidate();
		}

		protected override void RemoveItem(int index)
		{
			this.Detach(this[index]);
			base.RemoveItem(index);
			this.owner.Invalidate();
		}

		protected override void ClearItems()
		{
			foreach (RadTreeNode node in this)
			{
				this.Detach(node);
			}

			base.ClearItems();
			this.owner.Invalidate();
		}

		private void Detach(RadTreeNode node)
		{
			if (this.owner.SelectedNode == node)
			{
				this.owner.SelectedNode = null;
			}

			node.TreeView = null;
		}
	}

	public class RadTreeNode
	{
		private string text;
		private TreeNodeElement element;

		public RadTreeNode(string text)
		{
			this.text = text;
		}

		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				this.text = value;
				this.TreeView?.Invalidate();
			}
		}

		/// <summary>The tree whose Nodes hold this node, or null.</summary>
		public RadTreeView TreeView { get; internal set; }

		/// <summary>True when this node is its tree's SelectedNode.</summary>
		public bool Current
		{
			get
			{
				return (this.TreeView != null) && (this.TreeView.SelectedNode == this);
			}
		}

		internal TreeNodeElement Element
		{
			get
			{
				if (this.element == null)
				{
					this.element = new TreeNodeElement(this);
				}

				this.element.ElementTree = this.TreeView?.TreeViewElement.ElementTree;
				return this.element;
			}
		}
	}

	public class TreeNodeElement : RadElement
	{
		internal TreeNodeElement(RadTreeNode data)
		{
			this.Data = data;
		}

		public RadTreeNode Data { get; }
	}

	public class RadTreeViewElement : RadElement
	{
		public RadTreeViewElement()
		{
		}

		public bool IsEditing { get; private set; }

		protected virtual Type ThemeEffectiveType
		{
			get
			{
				return this.GetType();
			}
		}

		private RadTreeView TreeView
		{
			get
			{
				return this.ElementTree?.Control as RadTreeView;
			}
		}

		/// <summary>Stand-in only: starts an edit (no editor is shown); always returns true.</summary>
		public bool BeginEdit()
		{
			this.IsEditing = true;
			return true;
		}

		/// <summary>Ends the edit; false when none was open.</summary>
		public bool EndEdit()
		{
			if (!this.IsEditing)
			{
				return false;
			}

			this.IsEditing = false;
			return true;
		}

		/// <summary>The node at location (client coordinates of the tree), or null on empty space.</summary>
		public RadTreeNode GetNodeAt(Point location)
		{
			return this.TreeView?.NodeAt(location);
		}

		public TreeNodeElement GetNodeElementAt(Point location)
		{
			return this.GetNodeAt(location)?.Element;
		}

		internal bool CallProcessMouseDown(MouseEventArgs e)
		{
			return this.ProcessMouseDown(e);
		}

		internal bool CallProcessContextMenu(Point location)
		{
			return this.ProcessContextMenu(location);
		}

		/// <summary>A left or right press on a node makes it current (returns true); anything else returns false.</summary>
		protected virtual bool ProcessMouseDown(MouseEventArgs e)
		{
			RadTreeNode node = this.GetNodeAt(e.Location);
			if ((node == null) || ((e.Button != MouseButtons.Left) && (e.Button != MouseButtons.Right)))
			{
				return false;
			}

			this.TreeView.SelectedNode = node;
			return true;
		}

		/// <summary>Shows the tree's ContextMenuStrip at location if it has one (returns true), else returns false.</summary>
		protected virtual bool ProcessContextMenu(Point location)
		{
			ContextMenuStrip strip = this.TreeView?.ContextMenuStrip;
			if (strip == null)
			{
				return false;
			}

			strip.Show(this.TreeView, location);
			return true;
		}
	}
}
