/*
 * Base for links that group UiVariable instances, starting with an empty list.
 */
using System;
using System.Collections.Generic;

namespace BraviDor.UI.Data.Blueprints
{
	[Serializable]
	public abstract class VariableLink
	{
		public List<UiVariable> LinkedVariables { get; set; }

		protected VariableLink()
		{
			LinkedVariables = new List<UiVariable>();
		}
	}
}
