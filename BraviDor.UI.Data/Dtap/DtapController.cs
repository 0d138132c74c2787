namespace BraviDor.UI.Data.Dtap
{
    using BraviDor.Data;
    using BraviDor.Data.Auditing;
    using BraviDor.Data.Types;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Environment = BraviDor.Data.Environment;

    /// <summary>
    /// Copies configuration items from the current environment into the next environment of its
    /// DTAP chain. The current environment is loaded when the object is built. The next one is
    /// loaded only by ReadNextEnvironment.
    /// </summary>
    public class DtapController
    {
        #region Constructor, Property and Fields

        private DtapDataManager _dtapManager;

        private DataManager CurrentDataManager { get; set; }

        public Environment CurrentEnvironment => this.CurrentDataManager.Environment;

        public Guid NextEnvironmentId { get; set; }

        private DataManager NextDataManager { get; set; }

        /// <summary>
        /// Null until ReadNextEnvironment has run. The insert, replace and audit methods
        /// dereference NextDataManager without checking.
        /// </summary>
        public Environment NextEnvironment => this.NextDataManager?.Environment;

        public List<Environment> AvailableEnvironments { get; set; }

        public EnvironmentType NextEnvironmentType => this._dtapManager.NextEnvironmentType;

        public DtapController()
        {
            this._dtapManager = new DtapDataManager();

            this.CurrentDataManager = this._dtapManager.CreateNewDataManagerInstance();
            this.AvailableEnvironments = this._dtapManager.GetNextEnvironmentList();
        }

        #endregion Constructor, Property and Fields

        #region Reader

        /// <summary>
        /// Set NextEnvironmentId first. Calling this again reloads the next environment and drops
        /// any earlier in-memory instance.
        /// </summary>
        public void ReadNextEnvironment()
        {
            this.NextDataManager = this._dtapManager.CreateNewDataManagerInstance(this.NextEnvironmentId);
        }

        public void ReadCurrentPrivateVariables(Guid packageId)
        {
            CurrentDataManager.ReadPrivateVariables(packageId);
        }
        public void ReadCurrentPrivateVariables(IEnumerable<Guid> packageIds)
        {
            ReadPrivateVariables(this.CurrentDataManager, packageIds);
        }

        public void ReadNextPrivateVariables(IEnumerable<Guid> packageIds)
        {
            ReadPrivateVariables(this.NextDataManager, packageIds);
        }

        /// <summary>
        /// Read Private Variables for a selected set of packages
        /// </summary>
        /// <param name="dataManager"> dataManager for current or next environment</param>
        /// <param name="packageIds"> Selected Package IDs</param>
        private void ReadPrivateVariables(DataManager dataManager, IEnumerable<Guid> packageIds)
        {
            foreach (var packageId in packageIds)
            {
                dataManager.ReadPrivateVariables(packageId);
            }
        }

        #endregion Reader

        #region Writer

        /// <summary>
        /// We sometimes only import Global or Private variables so we should replace the variable with one from the next environment if copying.
        /// </summary>
        public void ReplaceVariablesFromNextEnv(List<Variable> variableList)
        {
            // A variable matches only when both Id and ParentId are equal. Variables with no match
            // keep their own value and filters.
            var nextEnvVariables = NextDataManager.Environment.Variables;

            foreach (var variable in variableList)
            {
                var existingVariable = nextEnvVariables.FirstOrDefault(v => (v.Id == variable.Id && v.ParentId == variable.ParentId));
                if (existingVariable != null)
                {
                    variable.Value = existingVariable.Value;

                    variable.VariableFilters.Clear();
                    foreach (var variableFilter in existingVariable.VariableFilters)
                    {
                        // Filters are rebuilt with this variable as owner instead of reusing the
                        // next environment's filter objects.
                        variable.VariableFilters.Add(new VariableFilter(variable, variableFilter.FilterExpression, variableFilter.Value, variableFilter.Priority));
                    }
                }
            }
        }
        
        public void InsertLayer(Layer layer)
        {
            this.NextDataManager.InsertLayer(layer);
        }

        public void InsertCollection(Collection collection)
        {
            // Make sure collection is correctly placed in new environment
            if (ShouldChildCollectionBeExportedAsRoot(collection))
            {
                // A child whose parent collection does not exist in the next environment is
                // inserted as a root.
                collection.Parent = null;
            }

            // Move any Imported Files/Folders Somewhere
            this.MoveCollectionImportedFiles(collection);

            // Imported files are copied before the collection is inserted.
            this.NextDataManager.InsertCollection(collection);
        }
        
        /// <summary>
        /// The icon path is read before insertion because the copy below uses the value IconPath
        /// has afterwards as its destination.
        /// </summary>
        public void InsertPackage(Package package)
        {
            // Drag them first
            string iconPath = package.IconPath;

            // Check Private Variables
            List<Variable> privateVariables = new List<Variable>(package.PrivateVariables);

            // Do not insert Private Variables
            package.PrivateVariables.Clear();
            // The package goes in with an empty private variable list. The saved copy is added
            // back afterwards so filters are added separately.
            this.NextDataManager.InsertPackage(package);

            // Issue 10845 , also move other additional folders
            this.MoveFiles(package.Id);

            // Move package action item files also if exists
            this.MoveActionItems(package.Id);

            // Re-Add Private Variables
            foreach (Variable pVar in privateVariables)
            {
                // Runs after the package exists in the next environment, so the variables have a
                // parent to attach to.
                this.AddVariableToNextEnvironment(pVar);
            }

            // Re-Add Global Variables
            foreach (Variable gVar in this.CurrentEnvironment.GetGlobalVariables(package.Id))
            {
                // A global variable with the same Id and ParentId is removed first, so the add
                // below does not create a second entry.
                Variable existingVariable = this.NextDataManager.Environment.Variables.FirstOrDefault(v => (v.Id == gVar.Id && v.ParentId == gVar.ParentId));
                if (existingVariable != null)
                {
                    try
                    {
                        // For Encrypted Variable during marking this.Variables.Remove(variable) will throw error
                        this.NextDataManager.DeleteVariable(existingVariable);
                    }
                    catch (Exception)
                    {
                        // Fallback that at least drops the in-memory entry before the variable is
                        // added again.
                        this.NextDataManager.Environment.Variables.Remove(existingVariable);
                    }
                }

                this.AddVariableToNextEnvironment(gVar);
            }

            // Reinsert the icon
            if (!string.IsNullOrEmpty(iconPath) && System.IO.File.Exists(iconPath))
            {
                // An icon from an earlier promotion is overwritten.
                System.IO.File.Copy(iconPath, package.IconPath, true);
            }

            // Insert Package Category
            InsertPackageCategory(package.PackageCategory);
        }

        /// <summary>
        /// Add all still missing PackageCategories
        /// </summary>
        /// <param name="packageCategory"></param>
        private void InsertPackageCategory(PackageCategory packageCategory)
        {
            // A null category adds nothing.
            if (packageCategory != null)
            {
                var catList = this.CurrentEnvironment.GetPackageCategoryWithParents(packageCategory.Id);
                if (catList != null)
                {
                    foreach (var category in catList)
                    {
                        // Categories already present are skipped. Parent is looked up in the next
                        // environment at the time of adding. It is found only if it existed there
                        // or was added earlier in this loop; otherwise it stays null.
                        if (this.NextEnvironment.PackageCategories.FirstOrDefault(c => c.Id == category.Id) == null)
                        {
                            this.NextDataManager.AddPackageCategory(new PackageCategory()
                            {
                                Id = category.Id,
                                Name = category.Name,
                                Parent = this.NextEnvironment.PackageCategories.FirstOrDefault(c => c.Id == category.ParentId)
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Using AddVariable will also add VariableFilter records.
        /// This causes unnecessary/undesired registration in DTAP.
        /// If we clone variable objects, add to next environment and then
        /// add VariableFilter again manually everything will be fine.
        /// </summary>
        private void AddVariableToNextEnvironment(IVariable variable)
        {
            // The filters are copied out before Clear, which also empties the list on the passed
            // variable object.
            var filters = new List<VariableFilter>(variable.VariableFilters);
            variable.VariableFilters.Clear();

            this.NextDataManager.AddVariable(variable);

            foreach (var filter in filters)
            {
                // Filters are registered by the variable's ParentId.
                this.NextDataManager.AddVariableFilter(variable.ParentId, filter);
            }
        }

        #endregion Writer

        #region Tools

        /// <summary>
        /// Copies only the top-level files of the package's Files folder; subfolders are not
        /// copied. Both paths are under the current file share. A missing source folder is not an
        /// error. An existing destination file is overwritten.
        /// </summary>
        private void MoveFiles(Guid packageId)
        {
            var oldPath = $"{this.CurrentDataManager.AMFileShare}\\{this.CurrentEnvironment.Id}\\config\\packages\\{packageId}\\Files";
            var newPath = $"{this.CurrentDataManager.AMFileShare}\\{this.NextEnvironment.Id}\\config\\packages\\{packageId}\\Files";

            if (!System.IO.Directory.Exists(oldPath))
            {
                return;
            }

            if (!System.IO.Directory.Exists(newPath))
            {
                System.IO.Directory.CreateDirectory(newPath);
            }

            foreach (string file in System.IO.Directory.GetFiles(oldPath))
            {
                string name = System.IO.Path.GetFileName(file);
                if (name != null)
                {
                    string destinationFile = System.IO.Path.Combine(newPath, name);
                    System.IO.File.Copy(file, destinationFile, true);
                }
            }
        }

        /// <summary>
        /// Unlike MoveFiles, this copies the AI folder including its subfolders.
        /// </summary>
        private void MoveActionItems(Guid packageId)
        {
            var oldPath = $"{this.CurrentDataManager.AMFileShare}\\{this.CurrentEnvironment.Id}\\config\\packages\\{packageId}\\AI";
            var newPath = $"{this.CurrentDataManager.AMFileShare}\\{this.NextEnvironment.Id}\\config\\packages\\{packageId}\\AI";

            if (!System.IO.Directory.Exists(oldPath))
            {
                return;
            }

            if (!System.IO.Directory.Exists(newPath))
            {
                System.IO.Directory.CreateDirectory(newPath);
            }

            EnvironmentDataManager.CopyDirectoryDeep(oldPath, newPath);
        }

        /// <summary>
        /// Only overridden ImportedFile or ImportedFolder variables whose ParentId is a plugin of
        /// the current environment are copied. They go to config\files\{id} of the next
        /// environment with overwrite, and the override gets a copy of its value that points there.
        /// </summary>
        private void MoveCollectionImportedFiles(Collection collection)
        {
            var newFilePath = $"{this.CurrentDataManager.AMFileShare}\\{this.NextEnvironment.Id}\\config\\files";

            var pluginIds = this.CurrentEnvironment.Plugins.Select(p => p.Id).ToList();

            // Get the overridden variables that reference imported files/folders
            var variableList = collection.OverriddenVariables.Where(v => (v.Type == typeof(ImportedFile) || v.Type == typeof(ImportedFolder)) && pluginIds.Contains(v.ParentId)).ToList();
            foreach (var variable in variableList)
            {
                string file = CurrentDataManager.GetImportedFileOrFolderPath(variable);
                if (string.IsNullOrEmpty(file))
                {
                    continue;
                }

                string fileName = System.IO.Path.GetFileName(file);

                // The current environment's value object is left as it is.
                switch (variable.Value = ObjectCloner.Clone(variable.Value))
                {
                    case ImportedFile importedFile:
                        importedFile.Path = System.IO.Path.Combine(newFilePath, importedFile.Id.ToString(), fileName);
                        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(importedFile.Path));
                        System.IO.File.Copy(file, importedFile.Path, true);
                        break;
                    case ImportedFolder importedFolder:
                        importedFolder.Path = System.IO.Path.Combine(newFilePath, importedFolder.Id.ToString());
                        EnvironmentDataManager.CopyDirectoryDeep(file, importedFolder.Path);
                        break;
                }
            }
        }

        /// <summary>
        /// Null when no chain contains the environment.
        /// </summary>
        public DtapChain GetDtapChain(Guid environmentId)
        {
            return this._dtapManager.GetDtapChain(environmentId);
        }

        public void LeaveAuditingRecord(Guid id, string objectName, string objectType)
        {
            // Recorded in the next environment as a Copy change.
            this.NextDataManager.AddAuditingRecord(id, objectName, objectType, ChangeType.Copy, "");
        }

        public bool ShouldChildCollectionBeExportedAsRoot(Collection collection)
        {
            // False for root collections (empty ParentId). For a child, Parent must be set,
            // because its Id is read here.
            return collection.ParentId != Guid.Empty && NextEnvironment.Collections.All(c => c.Id != collection.Parent.Id);
        }

        #endregion
    }
}
