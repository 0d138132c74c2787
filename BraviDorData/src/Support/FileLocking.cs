using System;
using BraviDor.Data.Types;

namespace BraviDor.Data.FileLocking
{
	/// <summary>
	/// An object that can be locked for editing.
	/// </summary>
	public interface ILockable
	{
	}

	/// <summary>
	/// The answer to a lock request.
	/// </summary>
	public class FileLockMessage
	{
	}

	public class AMFileLocker
	{
		private readonly DataManager manager;

		public AMFileLocker(DataManager manager)
		{
			this.manager = manager;
		}

		public FileLockMessage RequestLock(IAMObject amObject) => throw new NotImplementedException();

		public void TryLockConditions(IAMObject amObject) => throw new NotImplementedException();

		public void RemoveLock(IAMObject amObject) => throw new NotImplementedException();

		public void RemoveLocks(bool removeAll) => throw new NotImplementedException();
	}
}
