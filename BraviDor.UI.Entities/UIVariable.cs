/*
 * Adapts an IVariable for the UI by forwarding most reads to the wrapped variable. Value and
 * VariableValue go through the variable's IVariableValue view. Override data is read from the
 * entity only when that entity is a Variable. Save and Delete hand the underlying entity to the
 * data controller, and Clone defers to the wrapped variable's own Clone.
 */
using System;
using System.Collections.Generic;
using BraviDor.Data;
using BraviDor.UI.Data;

namespace BraviDor.UI.Entities
{
    public enum CollectionOverridenVariableState
    {
        NoChange,
        VariableAdded,
        VariableRemoved
    }

    public class UIVariable : IVariable, IVariableValue, ICloneable
    {
        private readonly IVariable variable;

        public UIVariable(IVariable variable)
        {
            this.variable = variable;
        }

        #region IVariable members

        public Guid Id
        {
            get { return variable.Id; }
        }

        public Guid ParentId
        {
            get { return variable.ParentId; }
        }

        public string Name
        {
            get { return variable.Name; }
        }

        public string FriendlyName
        {
            get { return variable.FriendlyName; }
            set { }
        }

        public string Description
        {
            get { return variable.Description; }
            set { }
        }

        public string VariableDisplayGroup
        {
            get { return variable.VariableDisplayGroup; }
            set { }
        }

        public int DisplayOrderNumber
        {
            get { return variable.DisplayOrderNumber; }
        }

        public string TypeName
        {
            // The null-conditional returns null if the wrapper was built with a null variable.
            get { return variable?.TypeName; }
        }

        public Type Type
        {
            get { return variable.Type; }
        }

        public bool HasPendingChanges { get; set; }

        public object Value
        {
            // Casts the wrapped variable to IVariableValue, so it throws InvalidCastException when
            // the variable does not implement that interface.
            get { return ((IVariableValue)variable).VariableValue.Value; }
            set { ((IVariableValue)variable).VariableValue.Value = value; }
        }

        public VariableValue VariableValue
        {
            get { return ((IVariableValue)variable).VariableValue; }
            set { ((IVariableValue)variable).VariableValue = value; }
        }

        public List<VariableFilter> VariableFilters
        {
            get { return variable.VariableFilters; }
            set { variable.VariableFilters = value; }
        }

        public ConfigurationCategory ConfigurationCategory
        {
            get { return variable.ConfigurationCategory; }
        }

        IVariable IVariable.Entity
        {
            get { return variable.Entity; }
        }

        /// <summary>
        /// Returns null when the entity is not a Variable or has no rule list; the setter throws
        /// InvalidOperationException for any entity that is not a Variable.
        /// </summary>
        public List<Scope> OverrideRules
        {
            get
            {
                if (variable.Entity is Variable && ((Variable)variable.Entity).OverrideRules != null)
                    return ((Variable)variable.Entity).OverrideRules;
                return null;
            }
            set
            {
                if (variable.Entity is Variable)
                    ((Variable)variable.Entity).OverrideRules = value;
                else
                    throw new InvalidOperationException();
            }
        }

        public VariableScope VariableScope { get { return variable.VariableScope; } }


        /// <summary>
        /// True only for a Variable entity with at least one override rule, so an empty list gives
        /// false. Assigning throws NotSupportedException.
        /// </summary>
        public bool Override
        {
            get
            {
                return (variable.Entity is Variable && ((Variable)variable.Entity).OverrideRules != null && ((Variable)variable.Entity).OverrideRules.Count > 0);
            }
            set
            {
                throw new NotSupportedException();
            }
        }


        public void Save()
        {
            // Saves the wrapped entity, not this wrapper, through the shared UIDataController.
            UIDataController.Controller.Manager.SaveVariable(variable.Entity);
        }

        public void Delete()
        {
            UIDataController.Controller.Manager.DeleteVariable(variable.Entity);
        }

        #endregion

        #region ICloneable

        /// <summary>
        /// Returns whatever the wrapped variable's Clone returns rather than a new UIVariable, and
        /// throws InvalidCastException if the variable is not ICloneable.
        /// </summary>
        public object Clone()
        {
            return ((ICloneable)variable).Clone();
        }

        #endregion
    }
}
