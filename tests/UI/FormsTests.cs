/*
 * WinForms tests that show real forms and drive them. They cover the custom tree view's
 * right-click and context menu handling, SafeInvoke called from a worker thread, and disposing a
 * control collection. ShowTree docks the tree in the form and shows it before returning, so layout
 * exists when the tests address nodes by pixel position.
 */
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BraviDor.UI.Entities;
using Telerik.WinControls.UI;
using Xunit;

namespace BraviDor.Tests.UI
{
	public class FormsTests
	{
		private static CustomTreeView ShowTree(Form form, params string[] texts)
		{
			var tree = new CustomTreeView { Dock = DockStyle.Fill };
			foreach (var text in texts)
			{
				tree.Nodes.Add(new RadTreeNode(text));
			}
			form.Controls.Add(tree);
			form.Show();
			return tree;
		}

		[Fact]
		public void TreeView_RightPressKeepsSelection_MenuEndsEditAndDisablesAddOnNode6()
		{
			using (var form = new Form())
			{
				var tree = ShowTree(form, "Node1", "Node6");
				var element = (MyTreeViewElement)tree.TreeViewElement;
				// Rows are ItemHeight tall, so y = row + 5 lands on the second node, Node6, and y
				// = 5 lands on the first.
				int row = tree.ItemHeight;
				tree.SelectedNode = tree.Nodes[0];

				// A right mouse down on Node6 must leave Node1 selected.
				tree.PerformMouseDown(new MouseEventArgs(MouseButtons.Right, 1, 5, row + 5, 0));
				Assert.Same(tree.Nodes[0], tree.SelectedNode);

				element.BeginEdit();
				// Opening the menu ends the edit begun above and records the node under the point.
				// It shows Delete, Insert and Add, with Add disabled on Node6 and enabled on
				// Node1.
				tree.PerformContextMenu(new Point(5, row + 5));
				var strip = element.customMenu.LastShownStrip;
				Assert.False(element.IsEditing);
				Assert.Same(tree.Nodes[1], element.RightClickedNode);
				Assert.Equal(new[] { "Delete", "Insert", "Add" }, strip.Items.Cast<ToolStripItem>().Select(i => i.Text));
				Assert.False(strip.Items[2].Enabled);

				tree.PerformContextMenu(new Point(5, 5));
				strip = element.customMenu.LastShownStrip;
				Assert.Same(tree.Nodes[0], element.RightClickedNode);
				Assert.True(strip.Items[2].Enabled);
				strip.Close();
			}
		}

		[Fact]
		public void TreeView_MenuOnEmptySpace_FallsToTheTreesOwnMenu()
		{
			using (var form = new Form())
			{
				var tree = ShowTree(form, "Node1");
				var element = (MyTreeViewElement)tree.TreeViewElement;
				tree.ContextMenuStrip = new ContextMenuStrip();
				tree.ContextMenuStrip.Items.Add("Refresh");

				// Three rows down lies below the only node, so no node is recorded and the custom
				// menu stays unshown; the tree's own ContextMenuStrip opens instead.
				tree.PerformContextMenu(new Point(5, tree.ItemHeight * 3));

				Assert.Null(element.RightClickedNode);
				Assert.Null(element.customMenu.LastShownStrip);
				Assert.True(tree.ContextMenuStrip.Visible);
				tree.ContextMenuStrip.Close();
			}
		}

		[Fact]
		public void SafeInvoke_FromAWorkerThread_RunsOnTheFormsThread()
		{
			using (var form = new Form())
			{
				form.Show();
				int formThread = Thread.CurrentThread.ManagedThreadId, ranOn = 0;
				var worker = Task.Run(() => form.SafeInvoke(() => ranOn = Thread.CurrentThread.ManagedThreadId));
				// This thread owns the form, and pumping messages while waiting lets a call posted
				// to it be handled. The assert then expects the delegate to have run on this
				// thread.
				while (!worker.IsCompleted)
				{
					Application.DoEvents();
				}

				Assert.Equal(formThread, ranOn);
			}
		}

		[Fact]
		public void DisposeCollectionOfControls_EmptiesAndDisposesAll()
		{
			using (var panel = new Panel())
			{
				Control[] controls = { new Button(), new Label() };
				panel.Controls.AddRange(controls);

				DisposeMethodsClass.DisposeCollectionOfControls(panel.Controls);

				Assert.Empty(panel.Controls);
				Assert.All(controls, c => Assert.True(c.IsDisposed));
			}
		}
	}
}
