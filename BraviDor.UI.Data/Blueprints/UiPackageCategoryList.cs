/*
 * A list of category wrappers that skips null entries and duplicate ids. Adding a raw
 * PackageCategory first adds its ancestors root-first, so parents always come before their
 * children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraviDor.Data;

namespace BraviDor.UI.Data.Blueprints
{
	/// <summary>
	/// Contains information about a modified list of package categories.
	/// </summary>
	[Serializable]
	public class UiPackageCategoryList : List<UiPackageCategory>
	{
		#region Methods

		/// <summary>
		/// This hides List.Add, so calls made through a List&lt;UiPackageCategory&gt; reference
		/// skip the duplicate check.
		/// </summary>
		public void Add(UiPackageCategory category)
		{
			if (category == null || this.Any(c => c.Id == category.Id)) { return; }


			base.Add(category);
		}

		public void Add(PackageCategory category)
		{
			if (category == null || this.Any(c => c.Id == category.Id)) { return; }

			// Each ancestor goes through the same id check, so ancestors that are already in the
			// list are not added twice.
			foreach (PackageCategory parent in GetParents(category))
			{
				Add(new UiPackageCategory(parent));
			}

			Add(new UiPackageCategory(category));
		}

		private List<PackageCategory> GetParents(PackageCategory packageCategory)
		{
			List<PackageCategory> retVal = new List<PackageCategory>();

			PackageCategory parentCategory = packageCategory.ParentId == Guid.Empty ? null : UIDataController.Controller.Environment.PackageCategories.FirstOrDefault(c => c.Id == packageCategory.ParentId);

			while (parentCategory != null)
			{
				retVal.Add(parentCategory);
				parentCategory = packageCategory.ParentId == Guid.Empty ? null : UIDataController.Controller.Environment.PackageCategories.FirstOrDefault(c => c.Id == parentCategory.ParentId);
			}

			// The parents are collected from nearest to farthest. Reversing them means that for C,
			// whose parent is B and grandparent is A, the result is [A, B].
			retVal.Reverse();
			return retVal;
		}

		#endregion
	}
}
