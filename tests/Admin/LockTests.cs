/*
 * Tests the object locks an AMUIDataManager keeps as one XML file per locked object under the
 * environment's locks folder. A lock the manager writes carries the current user's name. A file
 * written by hand, with another user and machine, stands for a lock held elsewhere: it must refuse
 * requests and survive an ordinary removal.
 */
using System;
using System.IO;
using System.Xml.Linq;
using BraviDor.Data;
using BraviDor.UI.Data;
using Xunit;

namespace BraviDor.Tests.Admin
{
	public class LockTests
	{
		/// <summary>
		/// Lock path Central/&lt;environment&gt;/locks/&lt;object id&gt;.xml, the file whose
		/// existence every test checks.
		/// </summary>
		private static string LockFile(Guid environmentId, Guid objectId) =>
			Path.Combine(TestStore.Central, environmentId.ToString(), "locks", objectId + ".xml");

		/// <summary>
		/// Writes the lock file that another user's manager would write.
		/// </summary>
		private static void LockAsOtherUser(Guid environmentId, Layer layer)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(LockFile(environmentId, layer.Id)));
			// These attributes are what a refusal reports back: the test reads UserName and
			// MachineName from the returned message.
			new XElement("Lock",
				new XAttribute("ObjectId", layer.Id),
				new XAttribute("ObjectName", layer.Name),
				new XAttribute("UserName", "jdoe"),
				new XAttribute("MachineName", "PC-042"),
				new XAttribute("Time", DateTime.Now)).Save(LockFile(environmentId, layer.Id));
		}

		[Fact]
		public void RequestLock_WritesTheLockToTheStore_AndRemoveLockReleasesIt()
		{
			var environmentId = TestStore.NewEnvironmentId();
			var manager = new AMUIDataManager(environmentId);
			var layer = new Layer { Name = "Office" };

			// With no lock file present, the request is granted and the file is written.
			var message = manager.RequestLock(layer);

			Assert.True(message.Granted);
			Assert.Equal(System.Environment.UserName, message.UserName);
			Assert.True(File.Exists(LockFile(environmentId, layer.Id)));
			manager.RemoveLock(layer);
			Assert.False(File.Exists(LockFile(environmentId, layer.Id)));
		}

		[Fact]
		public void AnotherUsersLock_RefusesTheRequest_AndStaysAfterRemoveLock()
		{
			var environmentId = TestStore.NewEnvironmentId();
			var layer = new Layer { Name = "Office" };
			LockAsOtherUser(environmentId, layer);
			var manager = new AMUIDataManager(environmentId);

			var message = manager.RequestLock(layer);
			// TryLockConditions throws instead of returning a flag, and its message names the user
			// who holds the lock.
			var refusal = Assert.Throws<InvalidOperationException>(() => manager.TryLockConditions(layer));
			// RemoveLock on a lock held by another user leaves the file in place, as checked last.
			manager.RemoveLock(layer);

			Assert.False(message.Granted);
			Assert.Equal("jdoe", message.UserName);
			Assert.Equal("PC-042", message.MachineName);
			Assert.Contains("jdoe", refusal.Message);
			Assert.True(File.Exists(LockFile(environmentId, layer.Id)));
		}

		[Fact]
		public void RemoveLocks_RemovesOnlyOwnLocks_OrAllOfThem()
		{
			var environmentId = TestStore.NewEnvironmentId();
			var foreign = new Layer { Name = "Office" };
			var own = new Package { Name = "Viewer" };
			LockAsOtherUser(environmentId, foreign);
			var manager = new AMUIDataManager(environmentId);
			manager.RequestLock(own);

			// false removes only the current user's locks; true then removes every lock file, the
			// foreign one included.
			manager.RemoveLocks(false);
			Assert.False(File.Exists(LockFile(environmentId, own.Id)));
			Assert.True(File.Exists(LockFile(environmentId, foreign.Id)));

			manager.RemoveLocks(true);
			Assert.False(File.Exists(LockFile(environmentId, foreign.Id)));
		}
	}
}
