using System;
using System.Collections.Generic;
using System.Linq;
using BraviDor.Data;

namespace BraviDor.UI.Data.Blueprints
{
	/// <summary>
	/// Contains information about a modified variable.
	/// </summary>
	[Serializable]
	public class UiVariable : BraviDor.Data.Types.IDefaultable
	{
		#region Properties

		/// <summary>
		/// Gets or sets the variable defined by the user.
		/// </summary>
		public IVariable Variable { get; set; }

		/// <summary>
		/// Gets or sets if to show the variable when importing
		/// </summary>
		public bool VisibleForImport { get; set; }

		/// <summary>
		/// Holds the name, group and description. It is created empty and its setter is private.
		/// </summary>
		public UiVariableStoredSettings StoredSettings { get; private set; }

		/// <summary>
		/// Gets or sets the filters of this variable.
		/// </summary>
		public List<VariableFilter> Filters { get; set; }

		/// <summary>
		/// Gets the name to display to the user.
		/// </summary>
		public string DisplayName { get { return Variable.FriendlyName; } }

		/// <summary>
		/// Gets or sets the value of this variable.
		/// </summary>
		public object Value
		{
			get { return Variable.Value; }
			set { Variable.Value = value; }
		}

		#endregion

		#region Constructors

		private UiVariable()
		{
			VisibleForImport = false;
			Filters = new List<VariableFilter>();
			StoredSettings = new UiVariableStoredSettings();
		}

		/// <summary>
		/// Creates a new instance of a UiVariable.
		/// </summary>
		public UiVariable(IVariable variable) : this()
		{
			LoadVariable(variable);
		}

		#endregion

		#region Methods

		/// <summary>
		/// The filters are moved out of the clone into Filters. The clone keeps none until
		/// MergeFilters adds them back.
		/// </summary>
		private void LoadVariable(IVariable variable)
		{
			Filters.AddRange(variable.VariableFilters);
			Variable = (IVariable)variable.Clone();
			Variable.VariableFilters.Clear();
		}

		/// <summary>
		/// Regenerates the filters of this variable.
		/// </summary>
		public void MergeFilters()
		{
			// Appends without clearing, so calling it twice duplicates the filters.
			Variable.VariableFilters.AddRange(Filters);
		}

		/// <summary>
		/// Saves the variable to central syningen.
		/// </summary>
		public void Save()
		{
			// Filters are saved separately under the variable's ParentId, not as part of the
			// variable.
			UIDataController.Controller.Manager.AddVariable(Variable);

			foreach (VariableFilter filter in Filters)
			{
				UIDataController.Controller.Manager.AddSettingFilter(Variable.ParentId, filter);
			}
		}

		/// <summary>
		/// Values of any type other than IDefaultable, string or bool are left unchanged.
		/// </summary>
		public void DefaultValue()
		{
			BraviDor.Data.Types.IDefaultable value = Variable.Value as BraviDor.Data.Types.IDefaultable;
			if (value != null)
			{
				value.DefaultValue();
			}
			else if (Variable.Type == typeof(string))
			{
				Value = string.Empty;
			}
			else if (Variable.Type == typeof(bool))
			{
				Value = false;
			}
		}

		public bool IsDefault()
		{
			// Any filter on the clone, which exists only after MergeFilters, makes the variable
			// non-default.
			if(Variable.VariableFilters.Any())
			{
				return false;
			}

			BraviDor.Data.Types.IDefaultable value = Variable.Value as BraviDor.Data.Types.IDefaultable;
			if (value != null)
			{
				return value.IsDefault();
			}
			// A string counts as default when its text is null or empty. Other types without IDefaultable
			// never count as default.
			if (Variable.Type == typeof(string))
			{
				return string.IsNullOrEmpty(Value?.ToString());
			}

			return false;
		}

		#endregion
	}

	[Serializable]
	public class UiVariableStoredSettings
	{
		public string Name { get; set; }
		public string Group { get; set; }
		public string Description { get; set; }
	}
}
