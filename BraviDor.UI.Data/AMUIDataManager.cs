/*
 * Wraps a single DataManager and passes most reads, edits, locks, imports, exports, media,
 * licensing, auditing, maintenance and notification calls straight to it. Some members do their
 * own work: building paths under the central share, loading external action XML, deciding which
 * overridden variables an element keeps before saving, and finding the packages in a collection
 * that own variables. The wrapped manager holds the shared state. Its environment and its
 * corrupted-XML list are reached through ReadEnvironment and GetCorruptedXmlFileList, and
 * ReadEnvironment clears that list before every read. Some paths are built from the registry's
 * central path and others from the manager's AMFileShare.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using BraviDor.Data;
using BraviDor.Data.Auditing;
using BraviDor.Data.ErrorHandling;
using BraviDor.Data.FileLocking;
using BraviDor.Data.Licensing;
using BraviDor.Data.Maintenance;
using BraviDor.Data.MediaConfig;
using BraviDor.Data.Threading;
using BraviDor.Data.Types;
using BraviDor.Data.Types.Import;
using DataManager = BraviDor.Data.DataManager;

namespace BraviDor.UI.Data
{
	public partial class AMUIDataManager : IBraviDorDataManager
	{
		/// <summary>
		/// The one manager behind every forwarding member, so anything it holds, such as its
		/// environment and corrupted-file list, is shared by all calls made through this wrapper.
		/// </summary>
		private readonly DataManager manager;
		/// <summary>
		/// Set only in the constructors, from the manager's environment at that moment.
		/// ReadEnvironment returns manager.Environment directly and does not reassign this
		/// property.
		/// </summary>
		public BraviDor.Data.Environment Environment { get; private set; }

		public AMUIDataManager()
		{
			this.manager = new DataManager();
			this.Environment = this.manager.Environment;
		}

		/// <summary>
		/// Passes the environment id to DataManager, with an empty string as the second argument.
		/// </summary>
		public AMUIDataManager(Guid environmentId)
		{
			this.manager = new DataManager(environmentId, "");
			this.Environment = this.manager.Environment;
		}

		public MediaPathResolver MediaPathResolver => manager.MediaPathResolver;

		/// <summary>
		/// Returns manager.Environment after the read rather than the Environment property.
		/// Clearing the list first means GetCorruptedXmlFileList afterwards reflects only this
		/// read.
		/// </summary>
		public BraviDor.Data.Environment ReadEnvironment(Guid id)
		{
			//Clear CorruptedXmlFiles List before every READ Environment Call.
			manager.CorruptedXmlFiles.Clear();
			// Guid.Empty takes the parameterless read. Any other id reads that environment with
			// the flag set to true.
			if (id == Guid.Empty)
			{
				manager.ReadEnvironment();
			}
			else
			{
				manager.ReadEnvironment(id, true);
			}
			return manager.Environment;          
		}

		public void ReadActionItems(Guid componentId)
		{
			this.manager.ReadActionItems(componentId);
		}

		public void ReadActionItems(Guid componentId, bool replaceRelativePaths)
		{
			this.manager.ReadActionItems(componentId, replaceRelativePaths);
		}


		public void ReadPrivateVariables(Guid componentId)
		{
			this.manager.ReadPrivateVariables(componentId);
		}

		public void ReadGlobalVariables()
		{
			this.manager.ReadGlobalVariables();
		}

		public BraviDor.Data.DashboardComputer ReadComputerStatus(Guid computerId)
		{
			return this.manager.ReadComputerStatus(computerId);
		}

		public BraviDor.Data.DashboardComputer ReadComputerStatusOptimized(Guid computerId)
		{
			return this.manager.ReadComputerStatusOptimized(computerId);
		}

		public List<DashboardComputerParamaterData> ReadComputerMetrics(Guid computerGuid)
		{
			return this.manager.ReadComputerMetrics(computerGuid);
		}

		/// <summary>
		/// Only IOException is caught, and it becomes a pair with a null key and default value.
		/// Callers must check the key for null, while any other exception still propagates.
		/// </summary>
		public KeyValuePair<string, DashboardComputerParamaterData> ReadComputerStatusParameter(string xmlPath)
		{
			try
			{
				return manager.ReadComputerStatusMetricFile(xmlPath);
			}
			catch (System.IO.IOException)
			{
				return new KeyValuePair<string, DashboardComputerParamaterData>(null, default(DashboardComputerParamaterData));
			}
		}

		/// <summary>
		/// Builds &lt;registry central path&gt;\&lt;environment id&gt;\monitoring\systems and
		/// returns full paths of every .xml file in it and all its subfolders. If the folder does
		/// not exist, DirectoryInfo.GetFiles throws DirectoryNotFoundException.
		/// </summary>
		public IList<string> GetComputerStatusXmlFilePaths(System.Guid environmentId)
		{
			var directory = new System.IO.DirectoryInfo( $"{this.GetCentralPathFromRegistry()}\\{environmentId.ToString()}\\monitoring\\systems");
			return directory.GetFiles("*.xml", System.IO.SearchOption.AllDirectories).Select(fileInfo => fileInfo.FullName).ToList();
		}

		/// <summary>
		/// Returns the manager's AMFileShare, whereas GetComputerStatusXmlFilePaths and both
		/// GetPath overloads read the central path from the registry.
		/// </summary>
		public string GetCentralPath()
		{
			return this.manager.AMFileShare;
		}

		public string GetLocalPathFromRegistry()
		{
			return BraviDor.Data.Registry.GetLocalPath();
		}

		public string GetCentralPathFromRegistry()
		{
			return BraviDor.Data.Registry.GetCentralPath();
		}

		public string GetDefaultEnvironmentId()
		{
			return BraviDor.Data.Registry.GetAMEnvironment();
		}

		public string GetPath(BraviDor.Data.Types.File file, Guid environmentId)
		{
			var fi = new System.IO.FileInfo(file.Path);
			return Path.Combine(Path.Combine($"{GetCentralPathFromRegistry()}\\{environmentId.ToString()}\\config\\files", file.Id.ToString()), fi.Name);
		}

		/// <summary>
		/// Same layout as the file overload, but stops at the folder's id directory and appends no
		/// name.
		/// </summary>
		public string GetPath(Folder folder, Guid environmentId)
		{
			return Path.Combine($"{GetCentralPathFromRegistry()}\\{environmentId.ToString()}\\config\\files", folder.Id.ToString());
		}

		/// <summary>
		/// Each lock call casts the ILockable to IAMObject, so a lockable that does not implement
		/// IAMObject throws InvalidCastException here.
		/// </summary>
		public FileLockMessage RequestLock(ILockable lockableObject) => manager.AMFileLocker.RequestLock((IAMObject)lockableObject);

		public void TryLockConditions(ILockable lockableObject) => manager.AMFileLocker.TryLockConditions((IAMObject)lockableObject);

		public void RemoveLock(ILockable lockableObject) => manager.AMFileLocker.RemoveLock((IAMObject)lockableObject);

		public void RemoveLocks(bool removeAll) => manager.AMFileLocker.RemoveLocks(removeAll);

		public void DeleteObsoleteOverrides() => manager.DeleteObsoleteOverrides();

		/// <summary>
		/// Rebuilds the element's OverriddenVariables from the variables shown in the UI. It keeps
		/// a variable when it differs from what is looked up for it, or when that lookup is an
		/// override scoped to this element. The lookup goes through
		/// UIDataController.Controller.Environment, not this manager's environment.
		/// </summary>
		public void PrepareOverriddenVariablesForSaving(IOverridesContainer element, List<IVariable> displayedVariables)
		{
			var overriddenVariables = new List<OverriddenVariable>();

			//create a collection of OverriddenVariableStates from parent componentOrPackage
			foreach (var newVariable in displayedVariables)
			{
				if (newVariable == null) continue;

				// The type of the looked-up variable picks the branch below. A null result matches
				// neither type test, so that variable is not kept.
				var parentVariable = UIDataController.Controller.Environment.GetVariable(newVariable.Id, newVariable.ParentId, element);

				// If current parent is parent of model (not overridden in any life-managers) we check for issues else we check only overridden items
				if ((parentVariable is Variable) && parentVariable != null)
				{
					// A value or filter change against a plain Variable makes it an override. The
					// continue stops the second check from adding the same variable twice.
					if (newVariable.Value != parentVariable.Value || AreVariableFiltersDifferent(newVariable.VariableFilters, parentVariable.VariableFilters))
					{
						overriddenVariables.Add(new OverriddenVariable(newVariable));
						continue;
					}
				}

				if (parentVariable is OverriddenVariable && parentVariable != null)
				{
					var overVariable = (OverriddenVariable)parentVariable;
					// An override already scoped to this element is kept even if its value now
					// equals the parent's. An override from another scope is kept only if the
					// value or filters differ from it.
					if (overVariable.ScopeElementId == element.Id)
					{
						overriddenVariables.Add(new OverriddenVariable(newVariable));
					}
					else if (overVariable.ScopeElementId != element.Id && (newVariable.Value != parentVariable.Value || AreVariableFiltersDifferent(newVariable.VariableFilters, parentVariable.VariableFilters)))
					{
						overriddenVariables.Add(new OverriddenVariable(newVariable));
					}
				}          
			}

			// The list is cleared and refilled in place, so the element keeps the same list
			// instance. An empty displayed list leaves the element with no overrides.
			element.OverriddenVariables.Clear();
			element.OverriddenVariables.AddRange(overriddenVariables);
		}

		public void ChangeVariableGlobality(Guid id, Guid parentId, bool isGlobal) => manager.ChangeVariableGlobality(id, parentId, isGlobal);

		public void SaveVariable(IVariable variable)
		{
			// The variable is edited first. Its filters are then written one by one under the
			// variable's ParentId.
			manager.EditVariable(variable);

			// ActionItemVariable instances stop after the edit, so their filters are not written
			// through this path.
			if (variable is ActionItemVariable) return;
			foreach (VariableFilter filter in variable.VariableFilters)
			{
				manager.EditVariableFilter(variable.ParentId, filter);
			}
		}

		public void DeleteVariable(IVariable variable)
		{
			manager.DeleteVariable(variable);

			if (variable is ActionItemVariable) return;
			// Iterates a copy, so the enumeration is not invalidated if DeleteVariableFilter
			// removes entries from VariableFilters.
			foreach (var filter in variable.VariableFilters.ToList())
			{
				manager.DeleteVariableFilter(variable.ParentId, filter);
			}
		}

		public void AddVariable(IVariable ivariable) => manager.AddVariable(ivariable);

		public void ReplaceImportedVariables(ActionItem actionItem, Guid packageGuid) => manager.ReplaceImportedVariables(actionItem, packageGuid);

		public bool ValidateLayerName(string layerName, bool newLayerOrEdit) => manager.ValidateLayerName(layerName, newLayerOrEdit);

		public void SaveLayer(Guid layerId)=> manager.EditLayer(layerId, true);

		public void InsertLayer(Layer layer) => manager.InsertLayer(layer);

		public void InsertLayer(Layer layer, ChangeType changeType) => manager.InsertLayer(layer, changeType);

		public void DeleteLayer(Guid layerId)=>manager.DeleteLayer(layerId);

		public void AddLayer(Layer layer)=>manager.AddLayer(layer);

		public bool CheckForExistingCollectionName(string collectionName, Collection collection) => manager.CheckForExistingCollectionName(collectionName, collection);

		public bool CheckIfParentCollectionWithIdExists(Guid collectionId) => manager.ParentCollectionWithIdExists(collectionId);

		public void SaveCollection(Guid collectionId) => manager.EditCollection(collectionId);

		public void InsertCollection(Collection collection, ChangeType changeType) => manager.InsertCollection(collection, changeType);

		public void InsertCollection(Collection collection) => manager.InsertCollection(collection);

		public void AddCollection(Collection collection) => manager.AddCollection(collection);

		public void DeleteCollection(Guid collectionId) => manager.DeleteCollection(collectionId);

		public void SaveConfigurationCategory(Guid categoryId) => manager.EditConfigurationCategory(categoryId);

		public void DeleteConfigurationCategory(Guid categoryId) => manager.DeleteConfigurationCategory(categoryId);

		public void SavePackageCategory(Guid categoryId)=>manager.EditPackageCategory(categoryId);

		public void AddPackageCategory(PackageCategory packageCategory) => manager.AddPackageCategory(packageCategory);

		public void DeletePackageCategory(Guid packageGuid) => manager.DeletePackageCategory(packageGuid);

		public void InsertPackageCategory(PackageCategory packageCategory) => manager.InsertPackageCategory(packageCategory);

		public bool ValidatePackageName(string packageName) => manager.ValidatePackageName(packageName);

		public bool DoesPackageExist(Guid packageGuid) => manager.DoesPackageExist(packageGuid);

		public void DeletePackage(Guid packageId)=>manager.DeletePackage(packageId);

		public void InsertPackage(Package package, ChangeType changeType)=> manager.InsertPackage(package, changeType);

		public void InsertPackage(Package package)=> manager.InsertPackage(package);

		public void AddPackage(Package package)=>manager.AddPackage(package);

		public void SavePackage(Guid packageId) => manager.EditPackage(packageId);

		public void SaveActionItem(Guid componentId, Guid actionSetId, Guid actionItemId) => this.manager.EditActionItem(componentId, actionSetId, actionItemId);

		public void SaveActionItems(Guid componentId) => this.manager.EditActionItems(componentId);

		public void AddActionItem(Guid componentId, ActionItem item) => this.manager.AddActionItem(componentId, item);

		public void DeleteActionItem(Guid componentId, Guid actionSetId, Guid actionItemId)
    {
      manager.DeleteActionItem(componentId, actionSetId, actionItemId);
    }

    public void DeleteActionItemFiles(ActionItem actionItem)
    {
      manager.DeleteActionItemFiles(actionItem);
    }

		/// <summary>
		/// Looks for &lt;AMFileShare&gt;\&lt;EnvironmentId&gt;\config\actions\&lt;location&gt;.xml.
		/// A missing file returns null, and XDocument.Load throws if the file is not well-formed
		/// XML.
		/// </summary>
		public XDocument ReadExternalActions(string location)
		{
			XDocument externalActions = null;

			var path = $"{this.manager.AMFileShare}\\{this.manager.EnvironmentId}\\config\\actions\\{location}.xml";

			if (System.IO.File.Exists(path))
			{
				externalActions = XDocument.Load(path);
			}

			return externalActions;
		}

		/// <summary>
		/// Uses the same actions folder as ReadExternalActions, but treats location as a subfolder
		/// name and appends the given file name.
		/// </summary>
		public string GetExternalActionPath(string location, string filename)
		{
			return Path.Combine($"{manager.AMFileShare}\\{manager.EnvironmentId}\\config\\actions\\{location}", filename);
		}

		public bool ValidateVariableFilter(VariableFilter varFilter) => this.manager.ValidateVariableFilterExpression(varFilter);

		public void AddSettingFilter(Guid componentId, VariableFilter filter)=> this.manager.AddVariableFilter(componentId, filter);

		public void RemoveSettingFilter(Guid componentId, VariableFilter variableFilter) => this.manager.DeleteVariableFilter(componentId, variableFilter);

		public void SaveComputer(Guid computerId)=>this.manager.EditComputer(computerId);

		public void DeleteComputer(Guid computerId) => this.manager.DeleteComputer(computerId);

		public void AddComputer(Computer computer) => this.manager.AddComputer(computer);

		#region Importing / Exporting / Exported
		public ImportInfo ReadImportManifest(string inputPath) => manager.ReadImportManifest(inputPath);
		/// <summary>
		/// When no package is given, the default new Guid() passes Guid.Empty to the manager.
		/// </summary>
		public ImportedFile ImportFile(string localFilePath, string extensionFilter, Guid packageGuid = new Guid()) => manager.ImportFile(localFilePath, extensionFilter, packageGuid);

		public ImportedFolder ImportFolder(string sourcePath, Guid packageGuid) => manager.ImportFolder(sourcePath, packageGuid);

		public void DeleteImportedFileOrFolder(IVariable importedVariable) => manager.DeleteImportedFileOrFolder(importedVariable);

		public void DeleteImportedFolder(ImportedFolder importedFolder) => manager.DeleteImportedFolder(importedFolder);

		public void DeleteImportedFile(ImportedFile importedFile) => manager.DeleteImportedFile(importedFile);

		public async Task ImportPackage(string packageArchivePath, List<string> fileList,string packageIdString, string packageCategoryId, AMProgress progress, CancellationToken cancellationToken, bool includeMedia)
		{
			await manager.ImportPackageAsync(packageArchivePath, fileList, packageIdString, packageCategoryId, progress, cancellationToken, includeMedia);
		}

		public async Task ImportLayer(string archivePath, List<string> layerList, List<string> packageList, List<string> fileList,AMProgress progress, CancellationToken cancellationToken, bool includeMedia)
		{
			await manager.ImportLayersAsync(archivePath, layerList, packageList, fileList, progress, cancellationToken, includeMedia);
		}

		public async Task ImportCollection(string archivePath, Guid collectionId, Guid parentCollectionId, List<string> layerList, List<string> packageList, List<string> fileList, AMProgress progress, CancellationToken cancellationToken, bool includeMedia)
		{
			await manager.ImportCollectionAsync(archivePath, collectionId, parentCollectionId, layerList, packageList, fileList, progress, cancellationToken,  includeMedia);
		}

    #endregion
		#region Media 
		
		public List<MediaInfo> ReadMedia() => manager.ReadMedia();

		public MediaInfo ReadMediaInfo(string mediaInfoXmlDir, bool readRevisions) => manager.ReadMediaInfo(mediaInfoXmlDir, readRevisions);

		public string GetMediaFolder(MediaInfo mediaInfo, string pathToRevision) =>
			manager.GetMediaFolder(mediaInfo, pathToRevision);

		public string GetRevisionFolder(Guid mediaId, string pathToRevision) =>
			manager.GetRevisionFolder(mediaId, pathToRevision);

		public void DeleteMedia(MediaInfo media) => manager.DeleteMedia(media);

		public void DeleteRevision(MediaInfo media, int revisionNo) => manager.DeleteRevision(media, revisionNo);

		public string GetPackageMediaRevisionPath(MediaRevision revision) => manager.GetPackageMediaRevisionPath(revision);

		public bool UpdateMedia(MediaInfo mediaInfo) => manager.UpdateMedia(mediaInfo);

		public void UpdateMediaConfig(string newMediaPath) => manager.ChangeConfigurationXmlPath(newMediaPath);
		#endregion
		#region User Targeted Layer
		public void DeleteUserTargetedLayer(Guid utLayerId) => manager.DeleteUserTargetedLayer(utLayerId);

		public void EditUserTargetedLayer(Guid uTlayerId) => manager.EditUserTargetedLayer(uTlayerId);

		public void AddUserTargetedLayer(UserTargetedLayer utLayer) => manager.AddUserTargetedLayer(utLayer);
		#endregion
		#region Tree Structure
		public void CheckFilesStructure() => manager.CheckFilesStructure();
		#endregion

		#region Export/Import
		/// <summary>
		/// ExportData runs synchronously, so it is moved onto the thread pool. The token passed to
		/// Task.Run only stops the work from starting if it is already cancelled. After the work
		/// starts, stopping depends on ExportData observing the same token.
		/// </summary>
		public async Task ExportAMData(object exportItem, string outputPath, CancellationToken cancellationTokenSource, bool includeMedia, AMProgress handler) =>
			await Task.Run(() =>
			{
				manager.ExportData(exportItem, outputPath, cancellationTokenSource, includeMedia, handler);
			}, cancellationTokenSource);

		public async Task MoveFilesTask(string source, string destination, Action<ProgressInfo> handler, CancellationToken cancellationToken) => await this.manager.MoveFilesTask(source, destination, handler, cancellationToken);
		#endregion
		#region Global variables
		/// <summary>
		/// First collects ids of packages reached through the collection's layers, skipping null
		/// layer and package references, that are the ParentId of any environment variable. It maps
		/// those ids to packages, then appends the collection's directly attached packages with
		/// variables that are not already listed. Example: layers give A (has variables) and B
		/// (none), and C and A are attached directly with variables; the result is [A, C].
		/// </summary>
		public List<Package> GetPackagesWithGlobalVariables(Collection collection)
		{
			var packageGuids = new List<Guid>();
			foreach (var cLayer in collection.Layers.Where(l => l.Layer != null))
			{
				foreach (var layerPackage in cLayer.Layer.Packages.Where(p => p.Package != null))
				{
					foreach (var variable in manager.Environment.Variables)
					{
						// The Contains check keeps each id once even when many variables share a
						// parent. The work grows with layer packages times environment variables.
						if (!packageGuids.Contains(layerPackage.Package.Id) && variable.ParentId == layerPackage.Package.Id)
						{
							packageGuids.Add(layerPackage.Package.Id);
						}
					}
				}
			}
			// Ids map back through manager.Environment.Packages, so order follows discovery order
			// in the layers.
			var packages = packageGuids.Select(id => manager.Environment.Packages.FirstOrDefault(package => package.Id == id)).ToList();
			var remainingPackages = GetCollectionPackages(collection).Where(p => packages.All(pack => pack.Id != p.Id));
			packages.AddRange(remainingPackages);
			return packages;
		}

		/// <summary>
		/// Checks the collection's direct packages and every layer's packages, then walks up
		/// through Parent recursively. It returns false once the root is passed without a match.
		/// </summary>
		private static bool IsPackagePresentInParentCollections(Collection collection, Package package)
		{
			if (collection.Packages.Any(p => p.Package.Id == package.Id) ||
				collection.Layers.Any(l => l.Layer.Packages.Any(p => p.Package.Id == package.Id)))
			{
				return true;
			}

			if (collection.Parent != null)
			{
				return IsPackagePresentInParentCollections(collection.Parent, package);
			}

			return false;
		}

		/// <summary>
		/// Returns only packages attached directly to the collection that are the ParentId of at
		/// least one environment variable. Packages reached through layers are not included.
		/// </summary>
		List<Package> GetCollectionPackages(Collection collection)
		{
			var list = new List<Package>();
			list.AddRange(collection.Packages.Select(c => c.Package).Where(p => manager.Environment.Variables.Any(v => v.ParentId == p.Id)));
			return list;
		}

		/// <summary>
		/// Returns manager.CorruptedXmlFiles as it is; its contents reflect the most recent
		/// ReadEnvironment, which clears it before reading.
		/// </summary>
		public List<CorruptedXml> GetCorruptedXmlFileList()
		{
			return manager.CorruptedXmlFiles;
		}
		#endregion

		#region Licensing
		public LicenseInfo ReadLicense(string path) => manager.ReadLicense(path);

		public LicenseInfo TryGetLicense() => manager.TryGetLicense();

		public void CheckLicenseGracePeriod() => manager.CheckLicenseGracePeriod();
		#endregion

		#region Auditing
		public List<AuditingRecord> ReadAuditingRecords() => manager.ReadAuditingRecords();

		public void AddAuditingRecord(Guid objectId, string objectName, string objectType, ChangeType changeType) =>
			manager.AddAuditingRecord(objectId, objectName, objectType, changeType);

		public void DeleteAllAuditingRecords() => manager.DeleteAllAuditingRecords();

		#endregion

		#region Maintenance

		public MaintenanceStatus ReadCollectionMaintenanceStatus(Guid collectionId) =>
			manager.ReadCollectionMaintenanceStatus(collectionId);

		public MaintenanceStatus ReadComputerMaintenanceStatus(Guid collectionId, Guid computerId) =>
			manager.ReadComputerMaintenanceStatus(collectionId, computerId);

		public void ResetMaintenance(Guid collectionId) => manager.ResetMaintenance(collectionId);
		#endregion

		#region ComputerStatus

		/// <summary>
		/// Recursively copies root's files into targetPath, creating the target directory and
		/// overwriting existing files. Subdirectories map to same-named subfolders, so
		/// root\sub\x.dat lands in targetPath\sub\x.dat.
		/// </summary>
		private void ImportDirectoryTree(DirectoryInfo root, string targetPath)
		{
			FileInfo[] files = null;
			try
			{
				// Access or missing-directory errors while listing are swallowed and leave files
				// null.
				files = root.GetFiles("*.*");
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (DirectoryNotFoundException)
			{
			}

			// A null files array skips both the copy and the recursion, so an unreadable
			// directory's whole subtree is left out.
			if (files != null)
			{
				// UnauthorizedAccessException while creating or copying stops the remaining files
				// in this directory, but subdirectories are still visited below.
				try
				{
					if (!Directory.Exists(targetPath))
						Directory.CreateDirectory(targetPath);

					foreach (var fi in files)
					{
						var targetFilePath = Path.Combine(targetPath, fi.Name);

						System.IO.File.Copy(fi.FullName, targetFilePath, true);
					}
				}
				catch (UnauthorizedAccessException)
				{
				}

				// GetDirectories is outside any try, so an exception here propagates to the caller
				// and ends the whole copy.
				foreach (var dir in root.GetDirectories())
				{
					var targetSubDirPath = Path.Combine(targetPath, dir.Name);
					ImportDirectoryTree(dir, targetSubDirPath);
				}
			}
		}
		#endregion

		#region Notifications

		public void SaveNotificationToXml(INotificationAction notificationAction) => this.manager.SaveNotificationToXml(notificationAction);

    public List<INotificationAction> ReadNotificationFiles() => manager.ReadNotificationFiles();

    public void EditFileAsRead(INotificationAction notificationAction) => this.manager.EditFileAsRead(notificationAction);

    #endregion
   
    #region Copy AmObject

    /// <summary>
    /// The parameters array is passed to the manager unchanged.
    /// </summary>
    public void CopyAmObject(IAMObject amObject, string nameOfCopy, Guid idOfCopy, params object[] parameters)
    {
      this.manager.CopyAmObject(amObject, nameOfCopy, idOfCopy, parameters);
    }

    /// <summary>
    /// Progress reporting and cancellation are both handled by the manager's CopyAmObjectTask.
    /// </summary>
    public async Task CopyAmObjectTask(IAMObject amObject, string nameOfCopy, Guid idOfCopy, AMProgress amProgress, CancellationToken cancellationToken, params object[] parameters)
    {
      await this.manager.CopyAmObjectTask(amObject, nameOfCopy, idOfCopy, amProgress, cancellationToken, parameters);
    }

    #endregion
  }
}
