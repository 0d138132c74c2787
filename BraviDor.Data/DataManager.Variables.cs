using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BraviDor.Data.Types;
using File = BraviDor.Data.Types.File;

namespace BraviDor.Data
{
	public partial class DataManager
	{
		public void ReadActionItems(Guid componentId)
		{
			ReadActionItems(componentId, false);
		}

		/// <summary>
		/// Reads the action sets of the package (one file per set in its AI folder, which DTAP copies
		/// with the item files). With replaceRelativePaths, a relative file or folder path of an action
		/// item variable becomes a path in the item's folder AI\{itemId}. A package that is not in the
		/// environment reads nothing.
		/// </summary>
		public void ReadActionItems(Guid componentId, bool replaceRelativePaths)
		{
			var package = Environment.Packages.FirstOrDefault(p => p.Id == componentId);
			if (package == null) return;
			package.ActionSets.Clear();
			foreach (var e in LoadAll(ActionItemsFolder(componentId)))
			{
				var set = new ActionSet { Id = ReadGuid(e, "Id"), Name = (string)e.Attribute("Name"), ParentId = componentId };
				foreach (var i in e.Elements("ActionItem"))
				{
					var item = new ActionItem { Id = ReadGuid(i, "Id"), ActionSetId = set.Id, Name = (string)i.Attribute("Name") };
					item.Variables.AddRange(i.Elements("Variable").Select(VariableFromXml<ActionItemVariable>));
					if (replaceRelativePaths)
					{
						item.Variables.ForEach(v => MakePathAbsolute(v.Value, Path.Combine(ActionItemsFolder(componentId), item.Id.ToString())));
					}
					set.ActionItems.Add(item);
				}
				package.ActionSets.Add(set);
			}
		}

		private static void MakePathAbsolute(object value, string folder)
		{
			switch (value)
			{
				case File file when !string.IsNullOrEmpty(file.Path) && !Path.IsPathRooted(file.Path):
					file.Path = Path.Combine(folder, file.Path);
					break;
				case Folder directory when !string.IsNullOrEmpty(directory.Path) && !Path.IsPathRooted(directory.Path):
					directory.Path = Path.Combine(folder, directory.Path);
					break;
			}
		}

		public void ReadPrivateVariables(Guid componentId)
		{
			var package = Environment.Packages.First(p => p.Id == componentId);
			package.PrivateVariables.Clear();
			package.PrivateVariables.AddRange(LoadAll(Path.Combine(PackagePath(componentId), "Variables")).Select(VariableFromXml<Variable>));
			AttachFilters(componentId, package.PrivateVariables);
		}

		public void ReadGlobalVariables()
		{
			Environment.Variables.Clear();
			Environment.Variables.AddRange(LoadAll(ConfigFolder("variables")).Select(VariableFromXml<Variable>));
			foreach (var group in Environment.Variables.GroupBy(v => v.ParentId))
			{
				AttachFilters(group.Key, group);
			}
		}

		/// <summary>
		/// Removes the overrides whose variable is no longer a global variable nor a private variable of
		/// its package, with their filters, and saves the collections that had them.
		/// </summary>
		public void DeleteObsoleteOverrides()
		{
			foreach (var collection in Environment.Collections)
			{
				var obsolete = collection.OverriddenVariables.Where(o => Environment.GetVariable(o.Id, o.ParentId, null) == null).ToList();
				if (obsolete.Count == 0) continue;
				collection.OverriddenVariables.RemoveAll(obsolete.Contains);
				foreach (var stored in ReadFilters(collection.Id).Where(f => obsolete.Any(o => o.Id == f.Key)))
				{
					DeleteFile(FiltersFolder(collection.Id), $"{stored.Value.Id}.xml");
				}
				EditCollection(collection.Id);
			}
		}

		/// <summary>
		/// Moves the variable between the environment's global variables (isGlobal) and the private
		/// variables of its package parentId; its filters stay stored under parentId.
		/// </summary>
		public void ChangeVariableGlobality(Guid id, Guid parentId, bool isGlobal)
		{
			var variable = Environment.GetVariable(id, parentId, null) as Variable;
			RemoveVariable(id, parentId);
			variable.VariableScope = new VariableScope { IsGlobal = isGlobal };
			StoreVariable(variable);
		}

		/// <summary>
		/// Writes the variable (variable.Entity) in place of the stored one with its Id, or adds it; an
		/// action item variable is written with its action item. Its filters are not written.
		/// </summary>
		public void EditVariable(IVariable variable)
		{
			if (variable.Entity is ActionItemVariable actionItemVariable)
			{
				StoreActionItemVariable(actionItemVariable, false);
				return;
			}
			StoreVariable((Variable)variable.Entity);
		}

		/// <summary>
		/// Writes the filter under the component parentId (the variable's ParentId, or the collection
		/// of an override) and puts it in the filters of the stored variable.
		/// </summary>
		public void EditVariableFilter(Guid parentId, VariableFilter filter)
		{
			SaveFile(FiltersFolder(parentId), $"{filter.Id}.xml", FilterToXml(filter));
			var variable = FindVariable(filter.Variable.Id, parentId);
			if (variable == null) return;
			var index = variable.VariableFilters.FindIndex(f => f.Id == filter.Id);
			// The same filter is left in place: SaveVariable walks this list while it calls here.
			if (index < 0) variable.VariableFilters.Add(filter);
			else if (variable.VariableFilters[index] != filter) variable.VariableFilters[index] = filter;
		}

		/// <summary>
		/// Deletes the variable (found by Id and ParentId, so a wrapper or a clone will do) with its
		/// stored filters; an action item variable is taken out of its action item.
		/// </summary>
		public void DeleteVariable(IVariable variable)
		{
			if (variable.Entity is ActionItemVariable actionItemVariable)
			{
				StoreActionItemVariable(actionItemVariable, true);
				return;
			}
			RemoveVariable(variable.Id, variable.ParentId);
			foreach (var stored in ReadFilters(variable.ParentId).Where(f => f.Key == variable.Id))
			{
				DeleteFile(FiltersFolder(variable.ParentId), $"{stored.Value.Id}.xml");
			}
		}

		public void DeleteVariableFilter(Guid parentId, VariableFilter filter)
		{
			DeleteFile(FiltersFolder(parentId), $"{filter.Id}.xml");
			FindVariable(filter.Variable.Id, parentId)?.VariableFilters.RemoveAll(f => f.Id == filter.Id);
		}

		/// <summary>
		/// Adds the variable (variable.Entity), or replaces the stored one with its Id, and stores its
		/// filters under its ParentId.
		/// </summary>
		public void AddVariable(IVariable variable)
		{
			var entity = (Variable)variable.Entity;
			StoreVariable(entity);
			SaveFilters(entity.ParentId, new[] { entity });
		}

		public void AddVariableFilter(Guid componentId, VariableFilter filter) => EditVariableFilter(componentId, filter);

		/// <summary>
		/// A filter expression is valid when it is one or more computer name patterns split by ';', each
		/// made of letters, digits, '-', '_', '.' and the wildcards '*' and '?'.
		/// </summary>
		public bool ValidateVariableFilterExpression(VariableFilter varFilter)
		{
			return (varFilter.FilterExpression ?? string.Empty).Split(';').Select(p => p.Trim())
				.All(p => p.Length > 0 && p.All(c => char.IsLetterOrDigit(c) || "-_.*?".IndexOf(c) >= 0));
		}

		/// <summary>
		/// Gives the item's ImportedFile and ImportedFolder variables copies of their files imported
		/// into this environment, in place of the files they point at.
		/// </summary>
		public void ReplaceImportedVariables(ActionItem actionItem, Guid packageGuid)
		{
			foreach (var variable in actionItem.Variables)
			{
				switch (variable.Value)
				{
					case ImportedFile file:
						variable.Value = ImportFile(file.Path, file.ExtensionFilter, packageGuid);
						break;
					case ImportedFolder folder:
						variable.Value = ImportFolder(folder.Path, packageGuid);
						break;
				}
			}
		}

		/// <summary>
		/// Writes the action set that holds the item; the set's file holds all its items.
		/// </summary>
		public void EditActionItem(Guid componentId, Guid actionSetId, Guid actionItemId)
		{
			SaveActionSet(componentId, Environment.Packages.First(p => p.Id == componentId).ActionSets.First(s => s.Id == actionSetId));
		}

		/// <summary>
		/// Writes every action set of the package and drops the stored sets that it no longer has.
		/// </summary>
		public void EditActionItems(Guid componentId)
		{
			var folder = ActionItemsFolder(componentId);
			if (Directory.Exists(folder))
			{
				Directory.GetFiles(folder, "*.xml").ToList().ForEach(f => DeleteFile(folder, Path.GetFileName(f)));
			}
			Environment.Packages.First(p => p.Id == componentId).ActionSets.ForEach(s => SaveActionSet(componentId, s));
		}

		/// <summary>
		/// Adds the item to its action set (item.ActionSetId), which is created when the package has
		/// none with that Id, or replaces the item with the same Id; then writes the set.
		/// </summary>
		public void AddActionItem(Guid componentId, ActionItem item)
		{
			var package = Environment.Packages.First(p => p.Id == componentId);
			var set = package.ActionSets.FirstOrDefault(s => s.Id == item.ActionSetId);
			if (set == null)
			{
				set = new ActionSet { Id = item.ActionSetId, ParentId = componentId };
				package.ActionSets.Add(set);
			}
			Replace(set.ActionItems, item, i => i.Id == item.Id);
			SaveActionSet(componentId, set);
		}

		/// <summary>
		/// Takes the item out of its action set and writes the set; its files stay (see
		/// DeleteActionItemFiles).
		/// </summary>
		public void DeleteActionItem(Guid componentId, Guid actionSetId, Guid actionItemId)
		{
			var set = Environment.Packages.First(p => p.Id == componentId).ActionSets.First(s => s.Id == actionSetId);
			set.ActionItems.RemoveAll(i => i.Id == actionItemId);
			SaveActionSet(componentId, set);
		}

		/// <summary>
		/// Deletes the item's folder AI\{itemId} in the package that has its action set.
		/// </summary>
		public void DeleteActionItemFiles(ActionItem actionItem)
		{
			var package = Environment.Packages.First(p => p.ActionSets.Any(s => s.Id == actionItem.ActionSetId));
			DeleteFolder(Path.Combine(ActionItemsFolder(package.Id), actionItem.Id.ToString()));
		}

		private string ActionItemsFolder(Guid packageId) => Path.Combine(PackagePath(packageId), "AI");

		private string PrivateVariablesFolder(Guid packageId) => Path.Combine(PackagePath(packageId), "Variables");

		private string FiltersFolder(Guid componentId) => Path.Combine(ConfigFolder("filters"), componentId.ToString());

		/// <summary>
		/// The stored variable with the Id that belongs to the component: a global or private variable of
		/// the package, or an override of the collection.
		/// </summary>
		private Variable FindVariable(Guid id, Guid componentId)
		{
			return Environment.Variables.FirstOrDefault(v => v.Id == id && v.ParentId == componentId)
				?? Environment.Packages.FirstOrDefault(p => p.Id == componentId)?.PrivateVariables.FirstOrDefault(v => v.Id == id)
				?? Environment.Collections.FirstOrDefault(c => c.Id == componentId)?.OverriddenVariables.FirstOrDefault(v => v.Id == id);
		}

		/// <summary>
		/// Puts the variable in place of the one with its Id, or adds it, and writes it: a global one to
		/// config\variables, a private one to its package's Variables folder.
		/// </summary>
		private void StoreVariable(Variable variable)
		{
			if (variable.VariableScope?.IsGlobal == true)
			{
				Replace(Environment.Variables, variable, v => v.Id == variable.Id && v.ParentId == variable.ParentId);
				SaveFile(ConfigFolder("variables"), $"{variable.Id}.xml", VariableToXml(variable));
			}
			else
			{
				Replace(Environment.Packages.First(p => p.Id == variable.ParentId).PrivateVariables, variable, v => v.Id == variable.Id);
				SaveFile(PrivateVariablesFolder(variable.ParentId), $"{variable.Id}.xml", VariableToXml(variable));
			}
		}

		/// <summary>
		/// Takes the variable out of the global variables and its package's private variables, in
		/// memory and on disk; its filters stay.
		/// </summary>
		private void RemoveVariable(Guid id, Guid parentId)
		{
			Environment.Variables.RemoveAll(v => v.Id == id && v.ParentId == parentId);
			Environment.Packages.FirstOrDefault(p => p.Id == parentId)?.PrivateVariables.RemoveAll(v => v.Id == id);
			DeleteFile(ConfigFolder("variables"), $"{id}.xml");
			DeleteFile(PrivateVariablesFolder(parentId), $"{id}.xml");
		}

		/// <summary>
		/// Puts the variable in place of the one with its Id in the action item that holds it (or,
		/// with delete, takes it out) and writes the item's action set.
		/// </summary>
		private void StoreActionItemVariable(ActionItemVariable variable, bool delete)
		{
			var found = (from package in Environment.Packages
				from set in package.ActionSets
				from item in set.ActionItems
				where item.Variables.Any(v => v.Id == variable.Id)
				select new { package, set, item }).First();
			var index = found.item.Variables.FindIndex(v => v.Id == variable.Id);
			if (delete) found.item.Variables.RemoveAt(index);
			else found.item.Variables[index] = variable;
			SaveActionSet(found.package.Id, found.set);
		}

		private void SaveActionSet(Guid packageId, ActionSet set)
		{
			SaveFile(ActionItemsFolder(packageId), $"{set.Id}.xml", new XElement("ActionSet",
				new XAttribute("Id", set.Id),
				new XAttribute("Name", set.Name ?? string.Empty),
				set.ActionItems.Select(i => new XElement("ActionItem",
					new XAttribute("Id", i.Id),
					new XAttribute("Name", i.Name ?? string.Empty),
					i.Variables.Select(VariableToXml)))));
		}
	}
}
