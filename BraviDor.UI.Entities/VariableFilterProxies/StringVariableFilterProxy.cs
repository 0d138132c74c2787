/*
 * Value filter proxy for string variables; values pass straight through the base class, which
 * tracks changes and supports Revert.
 */
using BraviDor.Data;
using BraviDor.Data.Types;

namespace BraviDor.UI.Entities.VariableFilterProxies
{
    public class StringVariableFilterProxy : AbstractVariableFilterProxy
    {
        public StringVariableFilterProxy() :
            base(new VariableFilter())
        {}

        public StringVariableFilterProxy(VariableFilter variableFilter) :
            base(variableFilter)
        {}
    }
}
