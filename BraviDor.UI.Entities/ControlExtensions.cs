/*
 * Runs a handler on a control's UI thread, going through the blocking Control.Invoke when called
 * from another thread and calling it directly otherwise.
 */
using System.Windows.Forms;

namespace BraviDor.UI.Entities
{
    public static class ControlExtensions
    {
        public delegate void InvokeHandler();

        public static void SafeInvoke(this Control control, InvokeHandler handler)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(handler);
            }
            else
            {
                handler();
            }
        }
    }
}
