using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BraviDor.Data
{
	/// <summary>
	/// The DTAP stages, in the order a package is promoted through them.
	/// </summary>
	public enum EnvironmentType
	{
		Development,
		Test,
		Acceptance,
		Preproduction,
		Production
	}

	/// <summary>
	/// One environment of the central store and everything read from its config folder.
	/// </summary>
	[Serializable]
	public class Environment
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		public EnvironmentType Type { get; set; }

		/// <summary>
		/// The global variables of the environment.
		/// </summary>
		public List<Variable> Variables { get; } = new List<Variable>();

		public List<Package> Packages { get; } = new List<Package>();

		public List<Collection> Collections { get; } = new List<Collection>();

		public List<Layer> Layers { get; } = new List<Layer>();

		public List<PackageCategory> PackageCategories { get; } = new List<PackageCategory>();

		public List<ConfigurationCategory> ConfigurationCategories { get; } = new List<ConfigurationCategory>();

		public List<Computer> Computers { get; } = new List<Computer>();

		public List<Plugin> Plugins { get; } = new List<Plugin>();

		public List<UserTargetedLayer> UserTargetedLayers { get; } = new List<UserTargetedLayer>();

		/// <summary>
		/// The value element would inherit for a variable: its own override, else the nearest override
		/// up its Parent chain, else the variable itself (global, or private to its package parentId).
		/// </summary>
		public IVariable GetVariable(Guid variableId, Guid parentId, IOverridesContainer element)
		{
			for (var container = element; container != null; container = (container as Collection)?.Parent)
			{
				var overridden = container.OverriddenVariables.FirstOrDefault(v => v.Id == variableId);
				if (overridden != null) return overridden;
			}
			return Variables.FirstOrDefault(v => v.Id == variableId)
				?? Packages.FirstOrDefault(p => p.Id == parentId)?.PrivateVariables.FirstOrDefault(v => v.Id == variableId);
		}

		/// <summary>
		/// The global variables that belong to the package.
		/// </summary>
		public List<Variable> GetGlobalVariables(Guid packageId) => Variables.Where(v => v.ParentId == packageId).ToList();

		/// <summary>
		/// The category's root first, then each child down to the category; null when the category is
		/// unknown.
		/// </summary>
		public List<PackageCategory> GetPackageCategoryWithParents(Guid packageCategoryId)
		{
			var category = PackageCategories.FirstOrDefault(c => c.Id == packageCategoryId);
			if (category == null) return null;
			var result = new List<PackageCategory>();
			for (; category != null && !result.Contains(category); category = category.Parent)
			{
				result.Insert(0, category);
			}
			return result;
		}
	}

	/// <summary>
	/// A DTAP chain: environments through which packages are promoted, stage after stage.
	/// </summary>
	[Serializable]
	public class DtapChain
	{
		public Guid Id { get; set; } = Guid.NewGuid();

		public string Name { get; set; }

		public BindingList<Environment> Environments { get; } = new BindingList<Environment>();
	}
}
