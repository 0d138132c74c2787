using System;
using System.Collections.Generic;
using System.Linq;

namespace BraviDor.UI.Data.Blueprints
{
    /// <summary>
    /// Linking variables to values.
    /// </summary>
    [Serializable]
    public class VariableLinkToValue : VariableLink
    {
        /// <summary>
        /// Name of the linked variable.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Group of the linked variable.
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Arbitrary value assigned to some variable
        /// </summary>
        public Object Value { get; set; }

        /// <summary>
        /// Description of the linked variable.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Is variable with corresponding value linkable to the selected variable? 
        /// </summary>
        /// <param name="variable1">Variable Value to link</param>
        /// <param name="variable2">Variable resource</param>
        public static bool CanLinkVariables(UiVariable variable1, UiVariable variable2)
        {
            // Both variables and their values must be non-null and the values must share one
            // runtime type, so a text value never links to a list or a number.
            if (variable1 != null && variable2 != null && variable1.Value != null && variable2.Value != null && variable1.Value.GetType() == variable2.Value.GetType())
            {
                // check for list
                if (variable1.Variable.Value.GetType() == typeof(BraviDor.Data.Types.List))
                {
                    if (variable1.Variable.Value == null || variable2.Variable.Value == null)
                        return false;

                    var list1 = ((BraviDor.Data.Types.List)variable1.Variable.Value).PossibleValues;
                    var list2 = ((BraviDor.Data.Types.List)variable2.Variable.Value).PossibleValues;

                    // Set equality of the possible values: each list must hold nothing the other
                    // lacks. Order and duplicates are ignored, so {a,b,b} matches {b,a}.
                    return (!list1.Except(list2).Any() && !list2.Except(list1).Any());
                }
                // Non-list types of the same runtime type are always linkable.
                return true;
            }
            return false;
        }

    }
}
