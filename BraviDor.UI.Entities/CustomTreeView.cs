/*
 * Tree view that swaps in MyTreeViewElement as its element while reporting the stock RadTreeView
 * theme class name, so existing RadTreeView themes still style it.
 */
using Telerik.WinControls.UI;

namespace BraviDor.UI.Entities
{
    public class CustomTreeView : RadTreeView
    {
        public override string ThemeClassName
        {
            get
            {
                return typeof(RadTreeView).FullName;
            }
        }

        protected override RadTreeViewElement CreateTreeViewElement()
        {
            return new MyTreeViewElement();
        }
    }
}
