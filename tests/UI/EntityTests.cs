/*
 * Tests for the UI entity wrappers, all built in memory with no store. They cover the DTAP chain
 * rules on which environment types may be added or changed, and a variable wrapper that reads
 * through to its Variable. They also cover filter proxies that track edits and revert them, and
 * the starting state and change text of track objects. Each test builds its own objects, so no
 * test relies on another's state.
 */
using System;
using System.Collections.Generic;
using BraviDor.Data;
using BraviDor.Data.Types;
using BraviDor.UI.Entities;
using BraviDor.UI.Entities.VariableFilterProxies;
using Xunit;
using Environment = BraviDor.Data.Environment;

namespace BraviDor.Tests.UI
{
	public class EntityTests
	{
		/// <summary>
		/// Each call gives a new Guid, so two environments of the same type are still distinct by
		/// id.
		/// </summary>
		private static Environment Env(EnvironmentType type) => new Environment { Id = Guid.NewGuid(), Type = type };

		[Fact]
		public void DtapChain_AllowsOnePreproductionAndOneProduction()
		{
			var chain = new UIDtapChain(new DtapChain()) { Name = "Main" };
			var production = Env(EnvironmentType.Production);
			chain.AddEnvironment(production);
			chain.AddEnvironment(Env(EnvironmentType.Test));

			Assert.Same(production, chain.DtapChain.Environments[0]);
			// With one Production and one Test in the chain, another Test and a Preproduction are
			// allowed but a second Production is refused. A plain call returns false; with the
			// second argument true it throws InvalidOperationException.
			Assert.True(chain.CanAddEnvironment(Env(EnvironmentType.Test)));
			Assert.True(chain.CanAddEnvironment(Env(EnvironmentType.Preproduction)));
			Assert.False(chain.CanAddEnvironment(Env(EnvironmentType.Production)));
			Assert.Throws<InvalidOperationException>(() => chain.CanAddEnvironment(Env(EnvironmentType.Production), true));
		}

		[Fact]
		public void DtapChain_ChangeType_LeavesTheEnvironmentItselfOut()
		{
			var chain = new UIDtapChain();
			var production = Env(EnvironmentType.Production);
			var test = Env(EnvironmentType.Test);
			chain.AddEnvironment(production);
			chain.AddEnvironment(test);

			// Production is checked against a chain where it is the only Production, so it passes.
			// Once test also becomes Production the chain holds two, and the check fails.
			Assert.True(chain.CanChangeType(production));
			test.Type = EnvironmentType.Production;
			Assert.False(chain.CanChangeType(test));
			Assert.Throws<InvalidOperationException>(() => chain.CanChangeType(test, true));
		}

		[Fact]
		public void DtapChain_Unassigned_AcceptsAnythingAndKeepsItsOwnList()
		{
			// An unassigned chain accepts any type and keeps added environments in its own
			// Environments list, leaving the wrapped DtapChain empty.
			var chain = new UIDtapChain { IsUnassigned = true };
			chain.AddEnvironment(Env(EnvironmentType.Production));

			Assert.True(chain.CanAddEnvironment(Env(EnvironmentType.Production), true));
			Assert.True(chain.CanChangeType(Env(EnvironmentType.Production), true));
			Assert.Single(chain.Environments);
			Assert.Empty(chain.DtapChain.Environments);
		}

		[Fact]
		public void UIVariable_ReadsThrough_DropsTextWrites_FollowsOverrideRules()
		{
			var variable = new Variable { Name = "Port", FriendlyName = "Port number", Value = "80" };
			// The initializer sets the text properties, yet the asserts expect FriendlyName still
			// read from the Variable and Description null. Value writes go through to variable.
			var ui = new UIVariable(variable) { FriendlyName = "x", Description = "x", VariableDisplayGroup = "x" };
			ui.Value = "8080";

			Assert.Equal("Port", ui.Name);
			Assert.Equal("Port number", ui.FriendlyName);
			Assert.Null(ui.Description);
			Assert.Equal("8080", variable.Value);
			Assert.Null(ui.OverrideRules);
			Assert.False(ui.Override);

			// Setting OverrideRules hands the same list to the Variable and turns Override on;
			// turning it off then throws NotSupportedException.
			ui.OverrideRules = new List<Scope> { new Scope() };
			Assert.Same(variable.OverrideRules, ui.OverrideRules);
			Assert.True(ui.Override);
			Assert.Throws<NotSupportedException>(() => ui.Override = false);
		}

		[Fact]
		public void FilterProxy_RevertRestoresTheValueBeforeTheFirstEdit()
		{
			// Two edits in a row still revert to "old", the value before the first edit, and the
			// state returns to Unchanged.
			var proxy = new StringVariableFilterProxy(new VariableFilter { Value = "old" });
			proxy.Value = "one";
			proxy.Value = "two";
			Assert.Equal(ChangedState.Changed, proxy.State);

			proxy.Revert();

			Assert.Equal("old", proxy.Value);
			Assert.Equal(ChangedState.Unchanged, proxy.State);

			// File, folder and list proxies hold a typed object as the filter value; edits to the
			// text and a revert back to "a" work the same as for the string proxy.
			IVariableFilterProxy[] typed =
			{
				new FileVariableFilterProxy(new VariableFilter { Value = new File { Path = "a" } }),
				new FolderVariableFilterProxy(new VariableFilter { Value = new Folder { Path = "a" } }),
				new ListVariableFilterProxy(new VariableFilter { Value = new List { Value = "a" } })
			};
			foreach (var typedProxy in typed)
			{
				typedProxy.Value = "b";
				Assert.Equal(ChangedState.Changed, typedProxy.State);
				typedProxy.Revert();
				Assert.Equal("a", typedProxy.Value);
			}
		}

		[Fact]
		public void FilterProxies_CreateTheirTypedValueFromTheVariable()
		{
			// Proxies made without a filter build one. The file proxy copies ExtensionFilter from
			// its Variable's File, the folder proxy puts the text into Folder.Path, and the list
			// proxy copies PossibleValues.
			var file = new FileVariableFilterProxy { Variable = new Variable { Value = new File { ExtensionFilter = "*.msi" } }, Value = "a.msi" };
			var folder = new FolderVariableFilterProxy { Value = "dir" };
			var choices = new List();
			choices.PossibleValues.AddRange(new[] { "a", "b" });
			var list = new ListVariableFilterProxy { Variable = new Variable { Value = choices }, Value = "b" };

			Assert.Equal("*.msi", ((File)file.VariableFilter.Value).ExtensionFilter);
			Assert.Equal("a.msi", file.Value);
			Assert.Equal("dir", ((Folder)folder.VariableFilter.Value).Path);
			Assert.Equal(new[] { "a", "b" }, ((List)list.VariableFilter.Value).PossibleValues);
			Assert.Equal("b", list.Value);
			Assert.Equal(ChangedState.Changed, list.State);
		}

		[Fact]
		public void TrackObjects_StartSelectedWithEmptyLists()
		{
			UiDtapTrackObject[] objects =
			{
				new UiDtapPackageTrackObject(new Package { Name = "P" }),
				new UiDtapCollectionTrackObject(new Collection { Name = "C" }),
				new UiDtapLayerTrackObject(new Layer { Name = "L" })
			};

			Assert.All(objects, o => Assert.True(o.Selected && o.Changes.Count == 0 && o.ChildItems.Count == 0));
		}

		[Fact]
		public void TrackObjectChange_TextForEachState()
		{
			// The text depends on the flags: "name: old -> new." by default, "No changes for name"
			// when ModifiedValue is null, and a "New override: " prefix with a blank old value
			// when IsNew is set. IsDeleted takes precedence over IsNew.
			var change = new UiDtapTrackObjectChange(Guid.NewGuid(), "Port") { OriginalValue = "80", ModifiedValue = "8080" };
			Assert.Equal("Port: 80 -> 8080.", change.ToString());

			change.ModifiedValue = null;
			Assert.Equal("No changes for Port", change.ToString());

			change.ModifiedValue = "8080";
			change.IsNew = true;
			Assert.Equal("New override: Port:   -> 8080.", change.ToString());

			change.IsDeleted = true;
			Assert.Equal("Port was deleted.", change.ToString());
		}
	}
}
