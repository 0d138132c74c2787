using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraviDor.Data.Auditing;
using BraviDor.Data.ErrorHandling;
using BraviDor.Data.FileLocking;
using BraviDor.Data.Licensing;
using BraviDor.Data.Maintenance;
using BraviDor.Data.MediaConfig;
using BraviDor.Data.Threading;
using BraviDor.Data.Types;
using BraviDor.Data.Types.Import;
using File = BraviDor.Data.Types.File;

namespace BraviDor.Data
{
	public partial class DataManager
	{
		public void ReadActionItems(Guid componentId)
		{
			throw new NotImplementedException();
		}

		public void ReadActionItems(Guid componentId, bool replaceRelativePaths)
		{
			throw new NotImplementedException();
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

		public void DeleteObsoleteOverrides()
		{
			throw new NotImplementedException();
		}

		public void ChangeVariableGlobality(Guid id, Guid parentId, bool isGlobal)
		{
			throw new NotImplementedException();
		}

		public void EditVariable(IVariable variable)
		{
			throw new NotImplementedException();
		}

		public void EditVariableFilter(Guid parentId, VariableFilter filter)
		{
			throw new NotImplementedException();
		}

		public void DeleteVariable(IVariable variable)
		{
			throw new NotImplementedException();
		}

		public void DeleteVariableFilter(Guid parentId, VariableFilter filter)
		{
			throw new NotImplementedException();
		}

		public void AddVariable(IVariable variable)
		{
			throw new NotImplementedException();
		}

		public void AddVariableFilter(Guid componentId, VariableFilter filter)
		{
			throw new NotImplementedException();
		}

		public bool ValidateVariableFilterExpression(VariableFilter varFilter)
		{
			throw new NotImplementedException();
		}

		public void ReplaceImportedVariables(ActionItem actionItem, Guid packageGuid)
		{
			throw new NotImplementedException();
		}

		public void EditActionItem(Guid componentId, Guid actionSetId, Guid actionItemId)
		{
			throw new NotImplementedException();
		}

		public void EditActionItems(Guid componentId)
		{
			throw new NotImplementedException();
		}

		public void AddActionItem(Guid componentId, ActionItem item)
		{
			throw new NotImplementedException();
		}

		public void DeleteActionItem(Guid componentId, Guid actionSetId, Guid actionItemId)
		{
			throw new NotImplementedException();
		}

		public void DeleteActionItemFiles(ActionItem actionItem)
		{
			throw new NotImplementedException();
		}

	}
}
