using System;
using BraviDor.Data;

namespace BraviDor.UI.Data.Blueprints
{
	/// <summary>
	/// Contains information about a modified package category.
	/// </summary>
	[Serializable]
	public class UiPackageCategory
	{
		#region Properties

		/// <summary>
		/// May be null when the parameterless constructor is used. Id and ParentId then return
		/// Guid.Empty.
		/// </summary>
		public PackageCategory PackageCategory { get; set; }

		/// <summary>
		/// Gets the id of the package category.
		/// </summary>
		public Guid Id { get { return PackageCategory != null ? PackageCategory.Id : Guid.Empty; } }

		/// <summary>
		/// Gets the id of the parent package category.
		/// </summary>
		public Guid ParentId { get { return PackageCategory != null ? PackageCategory.ParentId : Guid.Empty; } }

		#endregion

		#region Constructors

		public UiPackageCategory() {}

		/// <summary>
		/// Creates a new instance of a UiPackageCategory.
		/// </summary>
		public UiPackageCategory(PackageCategory category)
		{
			LoadPackageCategory(category);
		}

		#endregion

		#region Methods

		private void LoadPackageCategory(PackageCategory category)
		{
			// Saving inserts this clone, not the environment's instance.
			PackageCategory = (PackageCategory)ObjectCloner.Clone(category);
		}

		/// <summary>
		/// Saves the category to central syningen.
		/// </summary>
		public void Save()
		{
			UIDataController.Controller.Manager.InsertPackageCategory(PackageCategory);
		}

		#endregion
	}
}
