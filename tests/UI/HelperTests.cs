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
		}

		[Fact]
		public void ClipboardObject_IsEmptyUntilAnObjectIsSet()
		{
			var clipboard = new ClipboardObject();
			Assert.True(ClipboardObject.IsNullOrEmpty(null));
			Assert.True(ClipboardObject.IsNullOrEmpty(clipboard));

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
			var items = new List<Item> { new Item { Name = "b", Owner = "x" }, new Item { Name = "a", Owner = "z" }, new Item { Name = "c", Owner = "y" } };
			var comparer = new PropertyComparer<Item>(properties["Name"], ListSortDirection.Ascending);

			items.Sort(comparer);
			Assert.Equal("abc", string.Concat(items.Select(i => i.Name)));

			comparer.SetPropertyAndDirection(properties["Name"], ListSortDirection.Descending);
			items.Sort(comparer);
			Assert.Equal("cba", string.Concat(items.Select(i => i.Name)));

			comparer.SetPropertyAndDirection(properties["Owner"], ListSortDirection.Ascending);
			items.Sort(comparer);
			Assert.Equal("xyz", string.Concat(items.Select(i => i.Owner)));
		}

		[Fact]
		public void DeploymentOrder_FriendlyNamesInEnumOrder()
		{
			Assert.Equal(new[] { "Sequential", "Parallel", "First Sequential, Rest Parallel" }, ComputerDeploymentOrderExtensions.GetFriendlyNames());
		}
	}
}
