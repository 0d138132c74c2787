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
		public void ReadEnvironment()
		{
			ReadEnvironment(EnvironmentId, true);
		}

		public void ReadEnvironment(Guid id, bool readAll)
		{
			EnvironmentId = id;
			Environment.Id = id;
		}

		public bool ValidateLayerName(string layerName, bool newLayerOrEdit)
		{
			throw new NotImplementedException();
		}

		public void EditLayer(Guid layerId, bool saveReferences)
		{
			throw new NotImplementedException();
		}

		public void InsertLayer(Layer layer)
		{
			throw new NotImplementedException();
		}

		public void InsertLayer(Layer layer, ChangeType changeType)
		{
			throw new NotImplementedException();
		}

		public void DeleteLayer(Guid layerId)
		{
			throw new NotImplementedException();
		}

		public void AddLayer(Layer layer)
		{
			throw new NotImplementedException();
		}

		public bool CheckForExistingCollectionName(string collectionName, Collection collection)
		{
			throw new NotImplementedException();
		}

		public bool ParentCollectionWithIdExists(Guid collectionId)
		{
			throw new NotImplementedException();
		}

		public void EditCollection(Guid collectionId)
		{
			throw new NotImplementedException();
		}

		public void InsertCollection(Collection collection)
		{
			throw new NotImplementedException();
		}

		public void InsertCollection(Collection collection, ChangeType changeType)
		{
			throw new NotImplementedException();
		}

		public void AddCollection(Collection collection)
		{
			throw new NotImplementedException();
		}

		public void DeleteCollection(Guid collectionId)
		{
			throw new NotImplementedException();
		}

		public void EditConfigurationCategory(Guid categoryId)
		{
			throw new NotImplementedException();
		}

		public void DeleteConfigurationCategory(Guid categoryId)
		{
			throw new NotImplementedException();
		}

		public void EditPackageCategory(Guid categoryId)
		{
			throw new NotImplementedException();
		}

		public void AddPackageCategory(PackageCategory packageCategory)
		{
			throw new NotImplementedException();
		}

		public void DeletePackageCategory(Guid categoryId)
		{
			throw new NotImplementedException();
		}

		public void InsertPackageCategory(PackageCategory packageCategory)
		{
			throw new NotImplementedException();
		}

		public bool ValidatePackageName(string packageName)
		{
			throw new NotImplementedException();
		}

		public bool DoesPackageExist(Guid packageGuid)
		{
			throw new NotImplementedException();
		}

		public void DeletePackage(Guid packageId)
		{
			throw new NotImplementedException();
		}

		public void InsertPackage(Package package)
		{
			throw new NotImplementedException();
		}

		public void InsertPackage(Package package, ChangeType changeType)
		{
			throw new NotImplementedException();
		}

		public void AddPackage(Package package)
		{
			throw new NotImplementedException();
		}

		public void EditPackage(Guid packageId)
		{
			throw new NotImplementedException();
		}

		public void EditComputer(Guid computerId)
		{
			throw new NotImplementedException();
		}

		public void DeleteComputer(Guid computerId)
		{
			throw new NotImplementedException();
		}

		public void AddComputer(Computer computer)
		{
			throw new NotImplementedException();
		}

		public void DeleteUserTargetedLayer(Guid utLayerId)
		{
			throw new NotImplementedException();
		}

		public void EditUserTargetedLayer(Guid utLayerId)
		{
			throw new NotImplementedException();
		}

		public void AddUserTargetedLayer(UserTargetedLayer utLayer)
		{
			throw new NotImplementedException();
		}

		public void CheckFilesStructure()
		{
			throw new NotImplementedException();
		}

		public List<AuditingRecord> ReadAuditingRecords()
		{
			throw new NotImplementedException();
		}

		public void AddAuditingRecord(Guid objectId, string objectName, string objectType, ChangeType changeType, string comment = "")
		{
			throw new NotImplementedException();
		}

		public void DeleteAllAuditingRecords()
		{
			throw new NotImplementedException();
		}

	}
}
