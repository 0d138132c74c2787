/*
 * Filter proxy whose stored value is a List of allowed strings and whose Value exposes only the
 * selected string.
 */
using BraviDor.Data;
using BraviDor.Data.Types;

namespace BraviDor.UI.Entities.VariableFilterProxies
{
    public class ListVariableFilterProxy : AbstractVariableFilterProxy
    {
        public ListVariableFilterProxy() :
            base(new VariableFilter())
        {}

        public ListVariableFilterProxy(VariableFilter variableFilter) :
            base(variableFilter)
        {}

        public override object Value
        {
            get { return ((List)base.Value).Value; }
            set
            {
                // A new List copies the possible values of the variable's own List, so the filter
                // offers the same choices; the first assignment through base.Value records null as
                // the original.
                if (base.Value == null)
                {
                    base.Value = new BraviDor.Data.Types.List();
                    ((List)base.Value).PossibleValues.AddRange(((List)((IVariableValue)Variable).Value).PossibleValues.ToArray());
                }
                else
                {
                    // The edit goes to a copy, so State becomes Changed and Revert restores the stored List.
                    base.Value = ObjectCloner.Clone(base.Value);
                }
                ((List)base.Value).Value = (string)value;
            }
        }
    }
}
