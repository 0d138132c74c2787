/*
 * Tree view element that replaces the default right-click behaviour with its own drop-down menu. A
 * right click on a node records that node in rightClickedNode and shows the menu at the click
 * point. Each time the menu opens its items are rebuilt, so state left from an earlier opening
 * does not carry over. Theme lookups are redirected to RadTreeViewElement so the subclass is
 * styled like the stock element.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace BraviDor.UI.Entities
{
    public class MyTreeViewElement : RadTreeViewElement
    {
        private RadDropDownMenu menu;
        /// <summary>
        /// Node under the pointer at the latest context-menu request, or null if there was none; it
        /// is read when the menu opens.
        /// </summary>
        private RadTreeNode rightClickedNode;

        public RadDropDownMenu customMenu
        {
            get { return this.menu; }
        }

        public RadTreeNode RightClickedNode
        {
            get
            {
                return this.rightClickedNode;
            }
        }

        public MyTreeViewElement()
        {
            this.menu = new RadDropDownMenu();
            this.menu.DropDownOpening += menu_DropDownOpening;
        }

        private void InitializeContextMenu()
        {
            this.menu.Items.Clear();
            this.menu.Items.Add(new RadMenuItem("Delete"));
            this.menu.Items.Add(new RadMenuItem("Insert"));
            this.menu.Items.Add(new RadMenuItem("Add"));
        }

        private void menu_DropDownOpening(object sender, CancelEventArgs e)
        {
            this.InitializeContextMenu();
            if (this.rightClickedNode.Text == "Node6")
            {
                this.menu.Items[2].Enabled = false;
            }
        }

        protected override Type ThemeEffectiveType
        {
            get
            {
                return typeof(RadTreeViewElement);
            }
        }

        protected override bool ProcessMouseDown(MouseEventArgs e)
        {
            // A right click on a node that is not the current one returns early, so the click
            // never reaches RadTreeViewElement's own mouse-down handling.
            if (e.Button == MouseButtons.Right)
            {
                TreeNodeElement element = this.GetNodeElementAt(e.Location);
                if (element != null && !element.Data.Current)
                {
                    return false;
                }
            }

            return base.ProcessMouseDown(e);
        }

        protected override bool ProcessContextMenu(Point location)
        {
            // Any edit in progress is ended before the menu is shown.
            if (this.IsEditing)
            {
                this.EndEdit();
            }

            this.rightClickedNode = this.GetNodeAt(location);
            // Returning true marks the request as handled, so the base menu appears only when the
            // click hits no node.
            if (this.rightClickedNode != null)
            {
                this.menu.Show(this.ElementTree.Control, location);
                return true;
            }

            return base.ProcessContextMenu(location);
        }
    }
}
