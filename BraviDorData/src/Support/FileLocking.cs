using System;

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
}
