using System;
using System.Collections.Generic;
using System.Linq;
using BraviDor.Data.Types;

namespace BraviDor.Data
{
	public interface IVariable : ICloneable
	{
		Guid Id { get; }

		Guid ParentId { get; }

		string Name { get; }

		string FriendlyName { get; }

		string Description { get; }

		string VariableDisplayGroup { get; }

		int DisplayOrderNumber { get; }

		string TypeName { get; }

		Type Type { get; }

		object Value { get; set; }

		List<VariableFilter> VariableFilters { get; set; }

		ConfigurationCategory ConfigurationCategory { get; }

		/// <summary>
		/// The stored variable behind this one (itself for a stored variable).
		/// </summary>
		IVariable Entity { get; }

		VariableScope VariableScope { get; }
	}

	public interface IVariableValue
	{
		object Value { get; }

		VariableValue VariableValue { get; set; }
	}

	[Serializable]
	public class VariableValue
	{
		public object Value { get; set; }
	}

	/// <summary>
	/// Where a variable lives: global to the environment, or private to its package.
	/// </summary>
	[Serializable]
	public class VariableScope
	{
		public bool IsGlobal { get; set; }
	}

	[Serializable]
	public class Scope
	{
		public Guid ScopeElementId { get; set; }
	}

	[Serializable]
	public class ConfigurationCategory
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Name { get; set; }
	}

	/// <summary>
	/// A variable of a package (ParentId); its value type is Type.
	/// </summary>
	[Serializable]
	public class Variable : IVariable, IVariableValue
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public Guid ParentId { get; set; }

		public string Name { get; set; }

		public string FriendlyName { get; set; }

		public string Description { get; set; }

		public string VariableDisplayGroup { get; set; }

		public int DisplayOrderNumber { get; set; }

		public string TypeName => Type?.Name;

		public Type Type { get; set; } = typeof(string);

		public VariableValue VariableValue { get; set; } = new VariableValue();

		public object Value
		{
			get { return VariableValue.Value; }
			set { VariableValue.Value = value; }
		}

		public List<VariableFilter> VariableFilters { get; set; } = new List<VariableFilter>();

		public ConfigurationCategory ConfigurationCategory { get; set; }

		public virtual IVariable Entity => this;

		public VariableScope VariableScope { get; set; } = new VariableScope();

		public List<Scope> OverrideRules { get; set; }

		public object Clone() => ObjectCloner.Clone(this);
	}

	/// <summary>
	/// The override of a variable for one scope element (a collection): ScopeElementId.
	/// </summary>
	[Serializable]
	public class OverriddenVariable : Variable
	{
		public Guid ScopeElementId { get; set; }

		public OverriddenVariable()
		{
		}

		public OverriddenVariable(IVariable variable)
		{
			Id = variable.Id;
			ParentId = variable.ParentId;
			Name = variable.Name;
			FriendlyName = variable.FriendlyName;
			Description = variable.Description;
			VariableDisplayGroup = variable.VariableDisplayGroup;
			DisplayOrderNumber = variable.DisplayOrderNumber;
			Type = variable.Type;
			ConfigurationCategory = variable.ConfigurationCategory;
			VariableScope = variable.VariableScope;
			Value = ObjectCloner.Clone(variable.Value);
			VariableFilters = variable.VariableFilters.Select(f => new VariableFilter(this, f.FilterExpression, ObjectCloner.Clone(f.Value), f.Priority)).ToList();
			ScopeElementId = (variable.Entity as OverriddenVariable)?.ScopeElementId ?? Guid.Empty;
		}
	}

	/// <summary>
	/// A variable of an action item; it is stored with its action item.
	/// </summary>
	[Serializable]
	public class ActionItemVariable : Variable
	{
	}

	public interface IOverridesContainer
	{
		Guid Id { get; }

		List<OverriddenVariable> OverriddenVariables { get; }
	}

	/// <summary>
	/// A value that the variable takes on the computers that FilterExpression matches; the lowest
	/// Priority wins.
	/// </summary>
	[Serializable]
	public class VariableFilter
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public IVariable Variable { get; set; }

		public string FilterExpression { get; set; }

		public object Value { get; set; }

		public int Priority { get; set; }

		public VariableFilter()
		{
		}

		public VariableFilter(IVariable variable, string filterExpression, object value, int priority)
		{
			Variable = variable;
			FilterExpression = filterExpression;
			Value = value;
			Priority = priority;
		}
	}
}
