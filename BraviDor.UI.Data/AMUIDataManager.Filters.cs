using System.Collections.Generic;
using System.Linq;
using BraviDor.Data;

namespace BraviDor.UI.Data
{
	public partial class AMUIDataManager
	{
		/// <summary>
		/// The lists differ when they do not hold the same expressions with the same values and
		/// priorities.
		/// </summary>
		private static bool AreVariableFiltersDifferent(List<VariableFilter> filters, List<VariableFilter> otherFilters)
		{
			if (filters.Count != otherFilters.Count) return true;
			return filters.Any(f => !otherFilters.Any(o => o.FilterExpression == f.FilterExpression && Equals(o.Value, f.Value) && o.Priority == f.Priority));
		}
	}
}
