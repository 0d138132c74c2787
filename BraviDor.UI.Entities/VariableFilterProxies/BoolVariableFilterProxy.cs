/*
 * Value filter proxy for boolean variables that relies on the base class for change tracking; the
 * parameterless constructor starts from a new, empty VariableFilter.
 */
using BraviDor.Data;

namespace BraviDor.UI.Entities.VariableFilterProxies
{
    public class BoolVariableFilterProxy : AbstractVariableFilterProxy
    {
        public BoolVariableFilterProxy() : base(new VariableFilter())
        {
        }

        public BoolVariableFilterProxy(VariableFilter variableFilter) : base(variableFilter)
        {
        }
    }
}
