/*
 * Wraps a VariableFilter so that edits to its value can be tracked and undone. Every property
 * except State forwards to the wrapped filter. The Value setter remembers the filter's value from
 * before the first change and marks the proxy Changed, and Revert writes that remembered value
 * back. Subclasses override Value for the file, folder and list types.
 */
using BraviDor.Data;

namespace BraviDor.UI.Entities.VariableFilterProxies
{
    public enum ChangedState
    {
        New,
        Changed,
        Deleted,
        Unchanged
    }

    public interface IVariableFilterProxy
    {
        VariableFilter VariableFilter { get; }
        IVariable Variable { get; set; }
        string FilterExpression { get; set; }
        object Value { get; set; }
        int Priority { get; set; }
        ChangedState State { get; set; }
        void Revert();
    }

    public abstract class AbstractVariableFilterProxy : IVariableFilterProxy
    {
        private readonly VariableFilter _variableFilter;
        private object _originalValue;

        protected AbstractVariableFilterProxy(VariableFilter variableFilter)
        {
            _variableFilter = variableFilter;
            State = ChangedState.Unchanged;
        }

        public VariableFilter VariableFilter
        {
            get { return _variableFilter; }
        }

        public IVariable Variable
        {
            get { return VariableFilter.Variable; }
            set { VariableFilter.Variable = value; }
        }

        public string FilterExpression
        {
            get { return VariableFilter.FilterExpression; }
            set { VariableFilter.FilterExpression = value; }
        }

        public virtual object Value
        {
            get { return VariableFilter.Value; }
            // Only the first differing assignment made while the proxy is Unchanged saves the
            // original, so after edits from A to B to C, Revert returns to A.
            set
            {
                if (value != VariableFilter.Value && State == ChangedState.Unchanged)
                {
                    State = ChangedState.Changed;
                    _originalValue = VariableFilter.Value;
                }
                VariableFilter.Value = value;
            }
        }

        public int Priority
        {
            get { return VariableFilter.Priority; }
            set { VariableFilter.Priority = value; }
        }

        /// <summary>
        /// This class itself only switches between Unchanged and Changed; the other states are
        /// assigned from outside.
        /// </summary>
        public ChangedState State { get; set; }

        public void Revert()
        {
            // Only a Changed proxy is reverted; New, Deleted and Unchanged states are left as they
            // are.
            if (State == ChangedState.Changed)
            {
                VariableFilter.Value = _originalValue;
                State = ChangedState.Unchanged;
            }
        }
    }
}
