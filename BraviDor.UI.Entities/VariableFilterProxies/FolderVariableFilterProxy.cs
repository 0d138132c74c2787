/*
 * Filter proxy whose stored value is a Folder and whose Value exposes only the folder path.
 */
using BraviDor.Data;
using BraviDor.Data.Types;

namespace BraviDor.UI.Entities.VariableFilterProxies
{
    public class FolderVariableFilterProxy : AbstractVariableFilterProxy
    {
        public FolderVariableFilterProxy() : base(new VariableFilter())
        {
        }

        public FolderVariableFilterProxy(VariableFilter variableFilter) : base(variableFilter)
        {
        }

        public override object Value
        {
            // Reading assumes a Folder is already stored.
            get { return ((Folder)base.Value).Path; }
            set
            {
                // The first edit creates a Folder; assigning it through base.Value marks an
                // Unchanged proxy Changed, with null as the value Revert restores.
                if (base.Value == null)
                {
                    base.Value = new Folder();
                }
                else
                {
                    // The edit goes to a copy, so State becomes Changed and Revert restores the stored Folder.
                    base.Value = ObjectCloner.Clone(base.Value);
                }
                ((Folder)base.Value).Path = (string)value;
            }
        }
    }
}
