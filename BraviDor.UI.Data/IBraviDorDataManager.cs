/*
 * Declares the contract the UI uses to reach environment data: reading and saving layers,
 * collections, packages, categories, variables, action items, media and computers, plus file
 * locks, licensing, auditing, notifications and maintenance status. Many members address their
 * target by Guid, while the Add and Insert members take the domain object itself. Long-running
 * work such as moving files, copying, importing and exporting returns a Task and takes a
 * CancellationToken together with a progress reporter.
 */
using System;
using System.Collections.Generic;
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


namespace BraviDor.UI.Data
{
    public interface IBraviDorDataManager
    {
        #region Properties

        /// <summary>
        /// Fully qualified because both System and BraviDor.Data are imported, so a bare
        /// Environment would be ambiguous.
        /// </summary>
        BraviDor.Data.Environment Environment { get; }

        MediaPathResolver MediaPathResolver { get; }

        #endregion

        #region Loading

        /// <summary>
        /// Takes an environment Guid and returns the data-layer Environment, not a UI model.
        /// </summary>
        BraviDor.Data.Environment ReadEnvironment(Guid id);

        string GetCentralPath();

        void ReadActionItems(Guid componentId);

        /// <summary>
        /// The overload adds a flag that chooses whether relative paths are replaced while reading.
        /// </summary>
        void ReadActionItems(Guid componentId, bool replaceRelativePaths);

        /// <summary>
        /// Takes the variable's Guid, its parent's Guid and the target globality as a bool, so one
        /// call covers both directions.
        /// </summary>
        void ChangeVariableGlobality(Guid variableId, Guid parentId, bool isGlobal);

        void ReadPrivateVariables(Guid componentId);

        void ReadGlobalVariables();

        DashboardComputer ReadComputerStatus(Guid computerId);

        /// <summary>
        /// Same signature as ReadComputerStatus: both take a computer Guid and return a
        /// DashboardComputer.
        /// </summary>
        DashboardComputer ReadComputerStatusOptimized(Guid computerId);

        /// <summary>
        /// Takes one XML file path, the same string type that GetComputerStatusXmlFilePaths returns
        /// in a list for an environment Guid.
        /// </summary>
        KeyValuePair<string, DashboardComputerParamaterData> ReadComputerStatusParameter(string xmlPath);

        IList<string> GetComputerStatusXmlFilePaths(Guid environmentId);

        #endregion

        #region Getting Paths(ClientPath, CentralPath)

        string GetLocalPathFromRegistry();

        string GetCentralPathFromRegistry();

        string GetDefaultEnvironmentId();

        #endregion

        #region Locks

        /// <summary>
        /// The lock members accept any ILockable; only RequestLock returns a result, a
        /// FileLockMessage.
        /// </summary>
        FileLockMessage RequestLock(ILockable lockableObject);

        void TryLockConditions(ILockable lockableObject);

        void RemoveLock(ILockable lockableObject);

        /// <summary>
        /// Takes only the removeAll flag, with no lock object.
        /// </summary>
        void RemoveLocks(bool removeAll);

        #endregion

        #region Saving

        #region Variable

        /// <summary>
        /// The variable members take the IVariable interface rather than a concrete variable type.
        /// </summary>
        void SaveVariable(IVariable variable);

        void DeleteVariable(IVariable variable);

        #endregion
        #region Layer

        /// <summary>
        /// Layers and collections each have Add, Save by Guid, and an Insert pair in which one
        /// overload also takes an explicit ChangeType.
        /// </summary>
        void AddLayer(Layer layer);

        void SaveLayer(Guid layerId);

        void InsertLayer(Layer layer);

        void InsertLayer(Layer layer, ChangeType changeType);

        #endregion Layer

        #region Collection

        void AddCollection(Collection collection);

        void SaveCollection(Guid collectionId);

        void InsertCollection(Collection collection, ChangeType changeType);

        void InsertCollection(Collection collection);

        #endregion Collection

        #region Category

        void SaveConfigurationCategory(Guid categoryId);

        void SavePackageCategory(Guid categoryId);

        void DeletePackageCategory(Guid categoryId);

        void DeleteConfigurationCategory(Guid categoryId);

        #endregion

        #region Package

        void SavePackage(Guid packageId);

        void DeletePackage(Guid packageId);

        void InsertPackage(Package package, ChangeType changeType);

        void InsertPackage(Package package);

        #endregion

        #region Action

        /// <summary>
        /// Action items are addressed by three Guids in order: owning component, action set, then
        /// item.
        /// </summary>
        void SaveActionItem(Guid componentId, Guid actionSetId, Guid actionItemId);

        void SaveActionItems(Guid componentId);

        void AddActionItem(Guid componentId, ActionItem item);

        void DeleteActionItem(Guid componentId, Guid actionSetId, Guid actionItemId);

        /// <summary>
        /// Unlike the other action item members, this one takes the ActionItem object itself.
        /// </summary>
        void DeleteActionItemFiles(ActionItem actionItem);

        #endregion

        #region Media

        /// <summary>
        /// Only file import takes an extension filter string; both file and folder import tie the
        /// source path to a package Guid.
        /// </summary>
        ImportedFile ImportFile(string sourcePath, string extensionFilter, Guid packageGuid);

        void DeleteImportedFileOrFolder(IVariable importedVariable);

        void DeleteImportedFolder(ImportedFolder importedFolder);

        void DeleteImportedFile(ImportedFile importedFile);

        ImportedFolder ImportFolder(string sourcePath, Guid packageGuid);

        /// <summary>
        /// GetPath is overloaded for File and Folder, each resolved against an environment Guid.
        /// </summary>
        string GetPath(File file, Guid environmentId);
        string GetPath(Folder folder, Guid environmentId);

        #endregion

        /// <summary>
        /// Takes the element that holds overrides and the list of variables currently displayed.
        /// </summary>
        void PrepareOverriddenVariablesForSaving(IOverridesContainer element, List<IVariable> displayedVariables);

        void AddVariable(IVariable ivariable);

        /// <summary>
        /// Both external action members take a location string; this one returns the content as an
        /// XDocument.
        /// </summary>
        XDocument ReadExternalActions(string location);
        string GetExternalActionPath(string location, string filename);

        void DeleteCollection(Guid collectionId);

        void SaveComputer(Guid computerId);

        void DeleteComputer(Guid computerId);

        void AddComputer(Computer computer);

        List<MediaInfo> ReadMedia();
        string GetMediaFolder(MediaInfo mediaInfo, string pathToRevision);

        string GetRevisionFolder(Guid mediaId, string pathToRevision);

        void DeleteMedia(MediaInfo media);

        /// <summary>
        /// A revision is addressed here by its int number, elsewhere by a path string.
        /// </summary>
        void DeleteRevision(MediaInfo media, int revisionNo);
        string GetPackageMediaRevisionPath(MediaRevision revision);

        MediaInfo ReadMediaInfo(string mediaInfoXmlDir, bool readRevisions);

        /// <summary>
        /// Returns a bool, unlike the other media writes, which return void.
        /// </summary>
        bool UpdateMedia(MediaInfo mediaInfo);

        void UpdateMediaConfig(string newMediaPath);

        /// <summary>
        /// Delete and Edit take a Guid, while Add takes the UserTargetedLayer object.
        /// </summary>
        void DeleteUserTargetedLayer(Guid utLayerId);

        void EditUserTargetedLayer(Guid uTlayerId);

        void AddUserTargetedLayer(UserTargetedLayer utLayer);

        /// <summary>
        /// The notification members work on INotificationAction values; ReadNotificationFiles
        /// returns them as a list.
        /// </summary>
        void SaveNotificationToXml(INotificationAction notificationAction);
        
        List<INotificationAction> ReadNotificationFiles();
        
        void EditFileAsRead(INotificationAction notificationAction);

        /// <summary>
        /// Callers can await and cancel the returned Task; progress arrives through the
        /// Action&lt;ProgressInfo&gt; callback.
        /// </summary>
        Task MoveFilesTask(string source, string destination, Action<ProgressInfo> handler,
            CancellationToken cancellationToken);

        ImportInfo ReadImportManifest(string inputPath);

        /// <summary>
        /// CopyAmObject has a void form and a Task form with AMProgress and a CancellationToken;
        /// both end in params object[], so extra arguments can be given positionally or left out.
        /// </summary>
        void CopyAmObject(IAMObject amObject, string nameOfCopy, Guid idOfCopy, params object[] parameters);

        Task CopyAmObjectTask(IAMObject amObject, string nameOfCopy, Guid idOfCopy, AMProgress amProgress,
            CancellationToken cancellationToken, params object[] parameters);

        /// <summary>
        /// The import members share one shape: an archive path, string lists, an AMProgress, a
        /// CancellationToken, and the includeMedia flag last.
        /// </summary>
        Task ImportPackage(string packageArchivePath, List<string> fileList, string packageIdString,
            string packageCategoryId, AMProgress progress, CancellationToken cancellationToken, bool includeMedia);

        /// <summary>
        /// Adds the collection Guid and the parent collection Guid ahead of the lists.
        /// </summary>
        Task ImportCollection(string archivePath, Guid collectionId, Guid parentCollectionId, List<string> layerList,
            List<string> packageList, List<string> fileList, AMProgress progress, CancellationToken cancellationToken,
            bool includeMedia);

        Task ImportLayer(string packageArchivePath, List<string> layerList, List<string> packageList,
            List<string> fileList, AMProgress progress, CancellationToken cancellationToken, bool includeMedia);

        bool DoesPackageExist(Guid packageId);

        void DeleteLayer(Guid layerId);

        void AddPackageCategory(PackageCategory packageCategory);

        void InsertPackageCategory(PackageCategory packageCategory);

        void AddPackage(Package package);

        /// <summary>
        /// exportItem is typed as object, so any kind of item can be passed in.
        /// </summary>
        Task ExportAMData(object exportItem, string outputPath, CancellationToken cancellationTokenSource,
            bool includeMedia, AMProgress handler);

        List<Package> GetPackagesWithGlobalVariables(Collection collection);

        /// <summary>
        /// Filters are attached to and removed from a component named by its Guid.
        /// </summary>
        void AddSettingFilter(Guid componentId, VariableFilter filter);

        void RemoveSettingFilter(Guid componentId, VariableFilter variableFilter);

        LicenseInfo ReadLicense(string path);

        /// <summary>
        /// Unlike ReadLicense, this takes no path; both return LicenseInfo.
        /// </summary>
        LicenseInfo TryGetLicense();

        void CheckLicenseGracePeriod();

        List<CorruptedXml> GetCorruptedXmlFileList();

        List<DashboardComputerParamaterData> ReadComputerMetrics(Guid computerGuid);
        
        void DeleteObsoleteOverrides();

        List<AuditingRecord> ReadAuditingRecords();

        void DeleteAllAuditingRecords();

        void AddAuditingRecord(Guid objectId, string objectName, string objectType, ChangeType changeType);

        bool ValidatePackageName(string packageName);

        /// <summary>
        /// Also takes the Collection being named alongside the candidate name.
        /// </summary>
        bool CheckForExistingCollectionName(string collectionName, Collection collection);

        bool CheckIfParentCollectionWithIdExists(Guid collectionId);

        bool ValidateVariableFilter(VariableFilter varFilter);

        /// <summary>
        /// The bool distinguishes a new layer from an edit of an existing one.
        /// </summary>
        bool ValidateLayerName(string layerName, bool newLayerOrEdit);

        MaintenanceStatus ReadCollectionMaintenanceStatus(Guid collectionId);

        /// <summary>
        /// Takes the collection Guid as well as the computer Guid.
        /// </summary>
        MaintenanceStatus ReadComputerMaintenanceStatus(Guid collectionId, Guid computerId);

        void ResetMaintenance(Guid collectionId);

        /// <summary>
        /// Takes the action item and the Guid of the package it belongs to.
        /// </summary>
        void ReplaceImportedVariables(ActionItem actionItem, Guid packageGuid);

        void CheckFilesStructure();

        #endregion
    }
}
