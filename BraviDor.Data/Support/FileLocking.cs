using System;
using System.IO;
using System.Xml.Linq;
using BraviDor.Data.Types;
using IOFile = System.IO.File;
using SystemEnvironment = System.Environment;

namespace BraviDor.Data.FileLocking
{
	/// <summary>
	/// An object that can be locked for editing.
	/// </summary>
	public interface ILockable
	{
	}

	/// <summary>
	/// The answer to a lock request: whether it was granted, and the lock that holds the object
	/// (this user's when granted, otherwise the holder's).
	/// </summary>
	public class FileLockMessage
	{
		public bool Granted { get; set; }

		public Guid ObjectId { get; set; }

		public string ObjectName { get; set; }

		public string UserName { get; set; }

		public string MachineName { get; set; }

		public DateTime Time { get; set; }
	}

	/// <summary>
	/// Locks objects of the environment for one user on one machine. A lock is the file
	/// {central}\{environmentId}\locks\{objectId}.xml, so every manager on the store sees it.
	/// </summary>
	public class AMFileLocker
	{
		private readonly DataManager manager;

		public AMFileLocker(DataManager manager)
		{
			this.manager = manager;
		}

		private string LocksPath => Path.Combine(manager.AMFileShare, manager.EnvironmentId.ToString(), "locks");

		/// <summary>
		/// Takes (or renews) the lock, unless another user or machine holds it.
		/// </summary>
		public FileLockMessage RequestLock(IAMObject amObject)
		{
			var holder = ReadLock(LockFilePath(amObject.Id));
			if (holder != null && !IsOwn(holder))
			{
				return holder;
			}

			var message = new FileLockMessage
			{
				Granted = true,
				ObjectId = amObject.Id,
				ObjectName = amObject.Name,
				UserName = SystemEnvironment.UserName,
				MachineName = SystemEnvironment.MachineName,
				Time = DateTime.Now
			};
			Directory.CreateDirectory(LocksPath);
			new XElement("Lock",
				new XAttribute("ObjectId", message.ObjectId),
				new XAttribute("ObjectName", message.ObjectName ?? string.Empty),
				new XAttribute("UserName", message.UserName),
				new XAttribute("MachineName", message.MachineName),
				new XAttribute("Time", message.Time)).Save(LockFilePath(amObject.Id));
			return message;
		}

		/// <summary>
		/// Throws InvalidOperationException, naming the holder, when another user or machine holds
		/// the lock on the object.
		/// </summary>
		public void TryLockConditions(IAMObject amObject)
		{
			var holder = ReadLock(LockFilePath(amObject.Id));
			if (holder != null && !IsOwn(holder))
			{
				throw new InvalidOperationException($"{holder.ObjectName} is locked by {holder.UserName} on {holder.MachineName} since {holder.Time}.");
			}
		}

		/// <summary>
		/// Removes this user's lock on the object; another user's lock stays.
		/// </summary>
		public void RemoveLock(IAMObject amObject)
		{
			var path = LockFilePath(amObject.Id);
			var holder = ReadLock(path);
			if (holder != null && IsOwn(holder))
			{
				IOFile.Delete(path);
			}
		}

		/// <summary>
		/// Removes every lock of the environment, or only this user's.
		/// </summary>
		public void RemoveLocks(bool removeAll)
		{
			if (!Directory.Exists(LocksPath)) return;
			foreach (var path in Directory.GetFiles(LocksPath, "*.xml"))
			{
				if (removeAll || IsOwn(ReadLock(path)))
				{
					IOFile.Delete(path);
				}
			}
		}

		private string LockFilePath(Guid objectId) => Path.Combine(LocksPath, $"{objectId}.xml");

		private static FileLockMessage ReadLock(string path)
		{
			if (!IOFile.Exists(path)) return null;
			var lockElement = XElement.Load(path);
			return new FileLockMessage
			{
				ObjectId = (Guid)lockElement.Attribute("ObjectId"),
				ObjectName = (string)lockElement.Attribute("ObjectName"),
				UserName = (string)lockElement.Attribute("UserName"),
				MachineName = (string)lockElement.Attribute("MachineName"),
				Time = (DateTime)lockElement.Attribute("Time")
			};
		}

		private static bool IsOwn(FileLockMessage fileLock) =>
			string.Equals(fileLock.UserName, SystemEnvironment.UserName, StringComparison.OrdinalIgnoreCase) &&
			string.Equals(fileLock.MachineName, SystemEnvironment.MachineName, StringComparison.OrdinalIgnoreCase);
	}
}
