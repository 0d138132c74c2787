/*
 * Builds the application's navigation tree of menu items from the data in
 * UIDataController.Controller.Environment. CreateRootMenu adds fixed top-level entries. For
 * Collections, Layers, Packages and user targeted layers it describes the list as a small itemList
 * XML element, and CreateMenuItems reads that element to pick a data source. CreateMenuItems, the
 * two FillParameters overloads and the recursive child builders call one another to nest
 * categories, child collections and any item elements found under a menu element. Most generated
 * items keep their data object in Tag and its Id as IdentificationKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BraviDor.Data;

namespace BraviDor.UI.Data
{
	/// <summary>
	/// Holds the top-level entries in display order; the constructor creates the list, so Items is
	/// not null unless a caller replaces it.
	/// </summary>
	public class AMMenu
	{
		public AMMenu()
		{
			Items = new List<AMMenuItem>();
		}

		public List<AMMenuItem> Items { get; set; }
	}


	/// <summary>
	/// One node of the menu tree; Tag carries the environment object the entry stands for, and
	/// SubItems holds its nested entries.
	/// </summary>
	public class AMMenuItem : IDisposable
	{
		public AMMenuItem()
		{
			SubItems = new List<AMMenuItem>();
		}

		public string IdentificationKey { get; set; }
		public string Title { get; set; }
		public string ContentType { get; set; }
		public string Content { get; set; }
		public object Tag { get; set; }
		public List<AMMenuItem> SubItems { get; set; }

		/// <summary>
		/// Releases only this node's references: sub items are removed from the list but are not
		/// themselves disposed.
		/// </summary>
		public void Dispose()
		{
			Tag = null;
			SubItems.Clear();
		}

		public override string ToString()
		{
			// For example, ContentType "Layer" and Title "Roads" give "Layer-Roads"; a null part
			// becomes empty text.
			return ContentType + "-" + Title;
		}
	}


	public class AMMenuReader : IDisposable
	{
		/// <summary>
		/// Top-level order is Dashboard, Collections, Layers, Packages, Media, User targeted
		/// layers. Dashboard and Media get no sub items here, and each call reads the environment
		/// again, so the tree reflects its current contents.
		/// </summary>
		public AMMenu CreateRootMenu()
		{
			AMMenu rootMenu = new AMMenu();

			// Create dashboard
			var dashboard = new AMMenuItem() {
				Title = "Dashboard",
				ContentType = "Dashboard",
				IdentificationKey = "DashboardRootMenu"
			};
			rootMenu.Items.Add(dashboard);

			// Create Collections menu
			AMMenuItem collectionsItem = new AMMenuItem() {
				Title = "Collections",
				ContentType = "Collections",
				IdentificationKey = "CollectionsRootMenu"
			};
			// The second argument to createXElement becomes the ContentType of each generated
			// child, here "Collection".
			collectionsItem.SubItems.AddRange(CreateMenuItems(createXElement("Collections", "Collection")));

			// Add Collections menu to the root menu
			rootMenu.Items.Add(collectionsItem);


			// Create Layers menu
			AMMenuItem layersItem = new AMMenuItem() {
				Title = "Layers",
				ContentType = "Layers",
				IdentificationKey = "LayersRootMenu"
			};
			layersItem.SubItems.AddRange(CreateMenuItems(createXElement("Layers", "Layer")));

			// Add Layers menu to the root menu
			rootMenu.Items.Add(layersItem);


			// Create Packages menu
			AMMenuItem packageCategories = new AMMenuItem() {
				Title = "Packages",
				ContentType = "PackageCategories",
				IdentificationKey = "PackagesRootMenu"
			};
			packageCategories.SubItems.AddRange(CreateMenuItems(createXElement("Packages", "Package")));

			// Add Packages menu to the root menu
			rootMenu.Items.Add(packageCategories);

			// Create Media menu
			var media = new AMMenuItem() {
				Title = "Media",
				ContentType = "Media",
				IdentificationKey = "MediaRootMenu"
			};
			rootMenu.Items.Add(media);

			// Create User targeted layers menu
			var utlsFolder = new AMMenuItem() {
				Title = "User targeted layers",
				ContentType = "UTLs",
				IdentificationKey = "UTLRootMenu"
			};
			utlsFolder.SubItems.AddRange(CreateMenuItems(createXElement("UTLs", "UTL")));
			rootMenu.Items.Add(utlsFolder);

			return rootMenu;
		}

		private XElement createXElement(string source, string contentType)
		{
			// Produces an itemList element with source and contentType children and nothing else,
			// so the items built from it get an empty Content and no item sub entries from XML.
			return new XElement("itemList", new XElement("source", source), new XElement("contentType", contentType));
		}

		private List<AMMenuItem> CreateMenuItems(XElement xElement)
		{
			List<AMMenuItem> menuItems = new List<AMMenuItem>();
			XName itemXName = XName.Get("item");
			XName itemListXName = XName.Get("itemList");
			// Only elements named "item" or "itemList" produce entries; any other name, a missing
			// source element or an unrecognised source value returns an empty list.
			if (xElement.Name == itemXName)
			{
				var menuItem = new AMMenuItem();
				FillParameters(xElement, menuItem);
				menuItems.Add(menuItem);
			}
			else if (xElement.Name == itemListXName)
			{
				var src = xElement.Element("source");
				if (src != null)
					switch (src.Value)
					{
						// Computers and Plugins entries keep the environment's order and get no
						// IdentificationKey.
						case "Computers":
							foreach (var computer in UIDataController.Controller.Environment.Computers)
							{
								var menu = new AMMenuItem() { Tag = computer };
								FillParameters(xElement, menu, computer.Name);
								menuItems.Add(menu);
							}
							break;

						case "Collections":
							var cols = UIDataController.Controller.Environment.Collections.OrderBy(c => c.Name).ToList();
							// Every collection is sorted by name, but only roots (Parent null) are
							// added; children are reached through GetChildCollectionItem. For
							// example, with root A and B whose ParentId is A.Id, A is added with B
							// as its sub item. B's own entry built in this loop is dropped.
							foreach (var col in cols)
							{
								var childMenu = new AMMenuItem() { Tag = col, IdentificationKey = col.Id.ToString() };
								FillParameters(xElement, childMenu, col.Name);
								if (col.Parent == null)
								{
									GetChildCollectionItem(xElement, cols, col, childMenu);
									menuItems.Add(childMenu);
								}
							}
							break;
						case "Packages":
							var packageCategories = UIDataController.Controller.Environment.PackageCategories.OrderBy(pc => pc.Name).ToList();
							foreach (var packageCategory in packageCategories)
							{
								if (packageCategory.Parent == null)
								{
									var packageChildMenu = new AMMenuItem() { IdentificationKey = packageCategory.Id.ToString() };
									packageChildMenu.Tag = packageCategory;
									// Root categories use a copy whose contentType is
									// "PackageCategory", so the original element can still give
									// package entries the "Package" type.
									var packageChildXElem = CreateFakeXElem(xElement, "PackageCategory");
									FillParameters(packageChildXElem, packageChildMenu, packageCategory.Name);
									GetChildPackageItem(packageChildXElem, packageCategories, packageCategory, packageChildMenu);
									menuItems.Add(packageChildMenu);
								}
							}
							// Packages without a category are gathered under a synthetic "Lost and
							// Found" category with Guid.Empty as its Id, appended after all real
							// categories.
							if (UIDataController.Controller.Environment.Packages.Any(pack => pack.PackageCategory == null))
							{
								var fakePackageCategory = new AMMenuItem() {
									Tag = new PackageCategory() { Id = Guid.Empty, Name = "Lost and Found" },
									IdentificationKey = "PackagesNoCategory"
								};
								FillParameters(CreateFakeXElem(xElement, "PackageCategory"), fakePackageCategory, "Lost and Found");

								foreach (var pack in UIDataController.Controller.Environment.Packages)
								{
									if (pack.PackageCategory == null)
									{
										var packageChildMenu = new AMMenuItem() { Tag = pack, IdentificationKey = pack.Id.ToString() };
										FillParameters(xElement, packageChildMenu, pack.Name);
										fakePackageCategory.SubItems.Add(packageChildMenu);
									}
								}
								menuItems.Add(fakePackageCategory);
							}
							break;
						case "Plugins":
							foreach (var plug in UIDataController.Controller.Environment.Plugins)
							{
								var menu = new AMMenuItem() { Tag = plug };
								FillParameters(xElement, menu, plug.Name);
								menuItems.Add(menu);
							}
							break;
						case "UTLs":
							foreach (var utl in UIDataController.Controller.Environment.UserTargetedLayers.OrderBy(utl => utl.Name).ToList())
							{
								var menu = new AMMenuItem() { Tag = utl, IdentificationKey = utl.Id.ToString() };
								FillParameters(xElement, menu, utl.Name);
								menuItems.Add(menu);
							}
							break;
						case "Layers":
							foreach (var l in UIDataController.Controller.Environment.Layers.OrderBy(l => l.Name).ToList())
							{
								var menu = new AMMenuItem() { Tag = l, IdentificationKey = l.Id.ToString() };
								FillParameters(xElement, menu, l.Name);
								menuItems.Add(menu);
							}
							break;
					}
			}
			return menuItems;
		}

		private XElement CreateFakeXElem(XElement baseXElem, string content)
		{
			// The XElement copy constructor copies the whole subtree, so the caller's element is
			// unchanged. The base must have a contentType child, or Element returns null and
			// SetValue throws.
			var result = new XElement(baseXElem);
			result.Element("contentType").SetValue(content);
			return result;
		}

		/// <summary>
		/// Adds subcategories first, in the order of the list passed in (name order from
		/// CreateMenuItems), and then the category's packages in environment order. Subcategories
		/// reuse the "PackageCategory" element, so they keep that ContentType at every depth.
		/// </summary>
		private void GetChildPackageItem(XElement xElement,
			List<PackageCategory> packageCategories, PackageCategory packageCategory, AMMenuItem menuItem)
		{
			foreach (var childPackageC in packageCategories)
			{
				if (childPackageC.ParentId == packageCategory.Id)
				{
					var child = new AMMenuItem() { Tag = childPackageC, IdentificationKey = childPackageC.Id.ToString() };
					FillParameters(xElement, child, childPackageC.Name);
					GetChildPackageItem(xElement, packageCategories, childPackageC, child);
					menuItem.SubItems.Add(child);
				}
			}
			// Each category scans the whole package list, so the work grows with categories times
			// packages.
			foreach (var package in UIDataController.Controller.Environment.Packages)
			{
				if (package.PackageCategory != null)
				{
					if (package.PackageCategory.Id == packageCategory.Id)
					{
						var child = new AMMenuItem() { Tag = package, IdentificationKey = package.Id.ToString() };
						FillParameters(CreateFakeXElem(xElement, "Package"), child, package.Name);
						menuItem.SubItems.Add(child);
					}
				}
			}
		}

		private void GetChildCollectionItem(XElement xElement,
			List<BraviDor.Data.Collection> collections, BraviDor.Data.Collection collection, AMMenuItem menuItem)
		{
			// The ParentId links must not form a cycle, since each matching child recurses into
			// its own children.
			var childs = collections.Where(c => c.ParentId == collection.Id);
			if (childs != null)
			{
				foreach (var child in childs)
				{
					var childMenu = new AMMenuItem() { Tag = child, IdentificationKey = child.Id.ToString() };
					FillParameters(xElement, childMenu, child.Name);
					GetChildCollectionItem(xElement, collections, child, childMenu);
					menuItem.SubItems.Add(childMenu);
				}
			}
		}


		private void FillParameters(XElement xElement, AMMenuItem menuItem)
		{
			var titleXElem = xElement.Element("title");
			// An item element without a title child gets the title "Not Defined".
			string menuTitle = (titleXElem != null) ? titleXElem.Value : "Not Defined";
			FillParameters(xElement, menuItem, menuTitle);
		}

		private void FillParameters(XElement xElement, AMMenuItem menuItem, string title)
		{
			menuItem.Title = title;
			var contentTypeXElem = xElement.Element("contentType");
			// A missing contentType or content child yields an empty string rather than null.
			menuItem.ContentType = (contentTypeXElem != null) ? contentTypeXElem.Value : "";

			if (xElement.Element("menu") != null)
			{
				// Descendants yields every element at any depth under each menu element, and each
				// one is passed to CreateMenuItems separately; only item or itemList elements
				// produce entries.
				foreach (var elem in xElement.Elements("menu").Descendants())
				{
					menuItem.SubItems.AddRange(CreateMenuItems(elem));
				}
			}
			var contentXElem = xElement.Element("content");
			menuItem.Content = (contentXElem != null) ? contentXElem.Value : "";
		}

		public void Dispose()
		{

		}
	}
}
