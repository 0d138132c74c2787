/*
 * Filter proxy whose stored value is a File, while its Value property reads and writes only the
 * file path.
 */
using BraviDor.Data;
using BraviDor.Data.Types;

namespace BraviDor.UI.Entities.VariableFilterProxies
{
    public class FileVariableFilterProxy : AbstractVariableFilterProxy
    {
        public FileVariableFilterProxy() :
            base(new VariableFilter())
        {
        }

        public FileVariableFilterProxy(VariableFilter variableFilter) :
            base(variableFilter)
        {
        }

        public override object Value
        {
            // Reading assumes a File is already stored.
            get { return ((File)base.Value).Path; }
            set
            {
                // With no File stored yet, a new one takes the extension filter of the variable's
                // own File value; assigning it through base.Value marks an Unchanged proxy
                // Changed, with null as the original.
                if (base.Value == null)
                {
                    base.Value = new File();
                    ((File)base.Value).ExtensionFilter = ((File)((IVariableValue)Variable).Value).ExtensionFilter;
                }
                else
                {
                    // The edit goes to a copy, so State becomes Changed and Revert restores the stored File.
                    base.Value = ObjectCloner.Clone(base.Value);
                }
                ((File)base.Value).Path = (string)value;
            }
        }
    }
}
