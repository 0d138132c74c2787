/*
 * Tests of small UI helpers: the clipboard holder's empty check and its action, and a property
 * comparer whose property and direction can be changed between sorts. They also check the friendly
 * names of the deployment order enum. The nested Item class supplies the properties the comparer
 * reads through TypeDescriptor.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BraviDor.UI.Data.Blueprints;
using BraviDor.UI.Data.Clipboard;
using BraviDor.UI.Data.Collections;
using Xunit;

namespace BraviDor.Tests.UI
{
	public class HelperTests
	{
		public class Item
		{
			public string Name { get; set; }

			public string Owner { get; set; }

			public int Size { get; set; }
		}

		[Fact]
		public void ClipboardObject_IsEmptyUntilAnObjectIsSet()
		{
			var clipboard = new ClipboardObject();
			Assert.True(ClipboardObject.IsNullOrEmpty(null));
			Assert.True(ClipboardObject.IsNullOrEmpty(clipboard));

			// SetObject without an action records Copy; a later call with Cut replaces it.
			clipboard.SetObject("parent", "data");
			Assert.False(ClipboardObject.IsNullOrEmpty(clipboard));
			Assert.Equal(ClipboardAction.Copy, clipboard.Action);

			clipboard.SetObject("parent", "data", ClipboardAction.Cut);
			Assert.Equal(ClipboardAction.Cut, clipboard.Action);
		}

		[Fact]
		public void PropertyComparer_SortsByPropertyAndDirection_ThenByAnother()
		{
			var properties = TypeDescriptor.GetProperties(typeof(Item));
			var items = new List<Item> { new Item { Name = "b", Owner = "x", Size = 2 }, new Item { Name = "a", Owner = "z", Size = 3 }, new Item { Name = "c", Owner = "y", Size = 1 } };
			// One comparer instance is reused, and each SetPropertyAndDirection changes only the
			// next sort. Names b, a, c give "abc" ascending and "cba" descending, owners x, z, y
			// give "xyz", and sizes 2, 3, 1 sort numerically to 1, 2, 3.
			var comparer = new PropertyComparer<Item>(properties["Name"], ListSortDirection.Ascending);

			items.Sort(comparer);
			Assert.Equal("abc", string.Concat(items.Select(i => i.Name)));

			comparer.SetPropertyAndDirection(properties["Name"], ListSortDirection.Descending);
			items.Sort(comparer);
			Assert.Equal("cba", string.Concat(items.Select(i => i.Name)));

			comparer.SetPropertyAndDirection(properties["Owner"], ListSortDirection.Ascending);
			items.Sort(comparer);
			Assert.Equal("xyz", string.Concat(items.Select(i => i.Owner)));

			comparer.SetPropertyAndDirection(properties["Size"], ListSortDirection.Ascending);
			items.Sort(comparer);
			Assert.Equal(new[] { 1, 2, 3 }, items.Select(i => i.Size));
		}

		[Fact]
		public void DeploymentOrder_FriendlyNamesInEnumOrder()
		{
			Assert.Equal(new[] { "Sequential", "Parallel", "First Sequential, Rest Parallel" }, ComputerDeploymentOrderExtensions.GetFriendlyNames());
		}
	}
}
