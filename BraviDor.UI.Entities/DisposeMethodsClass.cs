/*
 * Removes every control from a control collection and then disposes each one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BraviDor.UI.Entities
{
    public class DisposeMethodsClass
    {
        public static void DisposeCollectionOfControls(Control.ControlCollection collection)
        {
            // A copy is taken because the next line empties the collection, which would leave
            // nothing to dispose.
            List<Control> listControl = new List<Control>(collection.Cast<Control>());
            collection.Clear();
            foreach (var control in listControl)
            {
                control.Dispose();
            }
        }
    }
}
