using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using BraviDor.Data;

namespace BraviDor.UI.Data.Blueprints
{
	/// <summary>
	/// Contains information about a modified package.
	/// </summary>
	[Serializable]
	public class UiPackage
	{
		#region Private fields

		/// <summary>
		/// The media storage holds the revision to save, while Package.MediaRevision is cleared at
		/// load.
		/// </summary>
		private PackageMediaStorage _mediaStorage;
		private List<UiVariable> _privateVariables;
		private List<UiVariable> _globalVariables;
		private List<UiActionSet> _actionSets;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the package defined by the user.
		/// </summary>
		public Package Package { get; set; }

		/// <summary>
		/// Gets how the order of this package is to be processed in relation to its peers in its parent layer.
		/// </summary>
		public OrderNumberDictionary OrderNumbers { get; private set; }

		/// <summary>
		/// Gets the id of this package.
		/// </summary>
		public Guid Id { get { return Package.Id; } }

		/// <summary>
		/// Gets the name of this package.
		/// </summary>
		public string Name { get { return Package.Name; } }

		/// <summary>
		/// Gets or sets if relative paths in variables of an action item are to be replaced when importing this package.
		/// </summary>
		public bool ReplaceRelativePathsInActionItemVariables { get; set; }

		/// <summary>
		/// Gets the directory where the files user in this package exists.
		/// </summary>
		public string FilesDirectory { get; set; }

		/// <summary>
		/// Gets the media representation of this package.
		/// </summary>
		public PackageMediaStorage MediaStorage
		{
			get { return _mediaStorage; }
			// Setting the storage also keeps Package.MediaRevision in sync. Null clears the
			// revision, and the setter reads Package, so Package must already be set.
			set
			{
				_mediaStorage = value;
				if (value == null)
				{
					Package.MediaRevision = null;
				}
				else
				{
					Package.MediaRevision = new MediaRevision(_mediaStorage.MediaInfo.Id, _mediaStorage.RevisionNo);
				}
			}
		}

		/// <summary>
		/// Gets the private variables of this package.
		/// </summary>
		public List<UiVariable> PrivateVariables
		{
			get
			{
				// Lazily read from the central store when not already loaded at construction.
				if (_privateVariables != null) { return _privateVariables; }

				_privateVariables = GetPrivateVariables(Package.Id);
				return _privateVariables;
			}
		}

		/// <summary>
		/// Gets the global variables of this package.
		/// </summary>
		public List<UiVariable> GlobalVariables
		{
			get
			{
				if (_globalVariables != null) { return _globalVariables; }

				_globalVariables = new List<UiVariable>();
				_globalVariables.AddRange(GetGlobalVariables(Package.Id));
				return _globalVariables;
			}
		}

		/// <summary>
		/// Gets the action sets of this package.
		/// </summary>
		public List<UiActionSet> ActionSets
		{
			get
			{
				if (_actionSets != null) { return _actionSets; }

				_actionSets = new List<UiActionSet>();
				_actionSets.AddRange(GetActionSets(Package.Id));
				return _actionSets;
			}
		}

		/// <summary>
		/// Gets the icon of this package.
		/// </summary>
		public Image Icon { get; private set; }

		/// <summary>
		/// Gets if this package has been saved.
		/// </summary>
		public bool IsSaved { get; set; }

		#endregion

		#region Constructors

		/// <summary>
		/// The storage starts as an empty PackageMediaStorage; MediaStorage may later be set to null.
		/// </summary>
		private UiPackage()
		{
			_mediaStorage = new PackageMediaStorage();
			OrderNumbers = new OrderNumberDictionary();
			ReplaceRelativePathsInActionItemVariables = false;
		}

		/// <summary>
		/// Creates a new instance of a UiPackage.
		/// </summary>
		public UiPackage(Package package) : this()
		{
			LoadPackage(package);
		}

		#endregion

		#region Private methods

		private void LoadPackage(Package package)
		{
			// The clone drops its private variables and media revision. They are kept in
			// _privateVariables and MediaStorage instead and written back in Save.
			Package = (Package) ObjectCloner.Clone(package);
			Package.PrivateVariables.Clear();
			Package.MediaRevision = null;
			Icon = Package.GetIcon();

			// Reads use the original package's Id, which is the same as the clone's.
			_globalVariables = GetGlobalVariables(package.Id);
			_privateVariables = GetPrivateVariables(package.Id);

			// Without a revision the storage stays default and Save does not set a MediaRevision.
			if (package.MediaRevision != null)
			{
				MediaStorage.SetMediaInfoFromRevision(package.MediaRevision);
			}

			GatherFileInfo(package);
			_actionSets = GetActionSets(package.Id);
		}

		private void GatherFileInfo(Package package)
		{
			// Example: the central path, then the environment Id, then "config\packages\<package
			// id>\Files".
			FilesDirectory = string.Format(@"{0}\{1}\config\packages\{2}\Files",
				UIDataController.Controller.Manager.GetCentralPath(), UIDataController.Controller.Environment.Id, package.Id);
		}

        /// <summary>
        /// Updates the package to current state.
        /// </summary>
		public void UpdatePackage()
        {
            // Clears and replaces the cached action sets from the central store.
            _actionSets.Clear();
            _actionSets = GetActionSets(Id);
        }


		private List<UiActionSet> GetActionSets(Guid packageId)
		{
			List<ActionSet> actionSets = new List<ActionSet>();
			// Reloads the action items into the environment, and the package is then looked up
			// there. If the package is not in the environment, the result is empty.
			UIDataController.Controller.Manager.ReadActionItems(packageId, ReplaceRelativePathsInActionItemVariables);

			Package package = UIDataController.Controller.Environment.Packages.FirstOrDefault(p => p.Id == packageId);

			if (package != null)
			{
				actionSets.AddRange(package.ActionSets);
			}

			// Every action set is tagged with this package's Id as its parent.
			return actionSets.Select(a => new UiActionSet(a) { ParentId = packageId }).ToList();
		}

		private List<UiVariable> GetPrivateVariables(Guid packageId)
		{
			// Refreshes the environment's copy before its private variables are read.
			UIDataController.Controller.Manager.ReadPrivateVariables(packageId);



			List<Variable> privateVariables = new List<Variable>();

			Package package = UIDataController.Controller.Environment.Packages.FirstOrDefault(p => p.Id == packageId);

			if (package != null)
			{
				privateVariables.AddRange(package.PrivateVariables);
			}

			return privateVariables.Select(variable => new UiVariable(variable)).ToList();
		}

		private List<UiVariable> GetGlobalVariables(Guid packageId)
		{
			return UIDataController.Controller.Environment.GetGlobalVariables(packageId).Select(v => new UiVariable(v)).ToList();
		}
		#endregion

		#region Public methods

		private static string GetPathToMedia(Package package)
		{
			if (package.MediaRevision == null) { return string.Empty; }

			return UIDataController.Controller.Manager.GetPackageMediaRevisionPath(package.MediaRevision);
		}

		public void UpdatePackageFilePath()
		{
			GatherFileInfo(Package);
		}

		public string GetPathToMedia()
		{
			return GetPathToMedia(Package);
		}

		/// <summary>
		/// Saves the package to central syningen.
		/// </summary>
		public void Save()
		{
			// Saving only once stops variables, action sets and the icon being written twice when
			// the package is in several layers.
			if (IsSaved) { return; }

			// A revision is only restored from storage that holds media info.
			if (Package.MediaRevision == null && _mediaStorage != null && !_mediaStorage.IsMediaInfoNullOrDefault())
			{
				Package.MediaRevision = new MediaRevision(_mediaStorage.MediaInfo.Id, _mediaStorage.RevisionNo);
			}

			UIDataController.Controller.Manager.InsertPackage(Package);

			foreach (UiVariable privateVariable in _privateVariables)
			{
				privateVariable.Save();
			}

			foreach (UiVariable globalVariable in _globalVariables)
			{
				globalVariable.Save();
			}

			foreach (UiActionSet actionSet in _actionSets)
			{
				actionSet.Save();
			}

			if (Icon != null)
			{
				// The icon is written as icon.png inside the package folder, after the package has
				// been inserted.
				Icon.Save(Path.Combine(Package.Path, "icon.png"), ImageFormat.Png);
			}

			IsSaved = true;
		}

		#endregion
	}
}
