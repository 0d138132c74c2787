/*
 * Checks the media library of AMUIDataManager. Media items and their numbered revisions are
 * written with UpdateMedia into folders found through MediaPathResolver. They are read back with
 * ReadMedia or ReadMediaInfo and removed with DeleteRevision and DeleteMedia. UpdateMediaConfig
 * moves the library root. The path helpers map a path inside a revision back to its revision and
 * media folders. NewMedia builds one item with revisions for the given numbers, in the given
 * order.
 */
using System;
using System.IO;
using System.Linq;
using BraviDor.Data;
using BraviDor.UI.Data;
using Xunit;

namespace BraviDor.Tests.Media
{
	public class MediaTests
	{
		private static MediaInfo NewMedia(params int[] revisions)
		{
			var media = new MediaInfo { SoftwareName = "Reader", Vendor = "Adobe", Version = "11", Language = "EN" };
			media.Revisions.AddRange(revisions.Select(r => new MediaRevision(media.Id, r)));
			return media;
		}

		[Fact]
		public void UpdatedMedia_IsListedWithItsRevisions_AndReadWithoutThemOnRequest()
		{
			var manager = new AMUIDataManager(TestStore.NewEnvironmentId());
			var media = NewMedia(2, 1);

			// True means the media folder and its info were written.
			Assert.True(manager.UpdateMedia(media));

			var listed = manager.ReadMedia().Single(m => m.Equals(media));
			Assert.Equal(new[] { "Reader", "Adobe", "11", "EN" }, new[] { listed.SoftwareName, listed.Vendor, listed.Version, listed.Language });
			// Revisions added as 2, 1 are listed as 1, 2, ordered by number.
			Assert.Equal(new[] { 1, 2 }, listed.Revisions.Select(r => r.Revision));
			// Each revision gets its own folder, which exists once UpdateMedia has run.
			Assert.True(Directory.Exists(manager.GetPackageMediaRevisionPath(listed.Revisions[1])));
			// Passing false reads the item without its revisions.
			var read = manager.ReadMediaInfo(manager.MediaPathResolver.GetImportedMediaDirectoryPath(media.Id), false);
			Assert.Equal(media.Id, read.Id);
			Assert.Empty(read.Revisions);
		}

		[Fact]
		public void UpdateMedia_RewritesTheInfo_AndDeleteRevisionAndDeleteMediaRemoveTheirFolders()
		{
			var manager = new AMUIDataManager(TestStore.NewEnvironmentId());
			var media = NewMedia(1, 2);
			manager.UpdateMedia(media);
			media.Version = "12";
			// A second UpdateMedia on the same item rewrites its info, here the version.
			manager.UpdateMedia(media);

			manager.DeleteRevision(media, 1);

			// DeleteRevision also removes the revision from the object in memory, not only from
			// disk.
			Assert.Equal(new[] { 2 }, media.Revisions.Select(r => r.Revision));
			var read = manager.ReadMedia().Single(m => m.Equals(media));
			Assert.Equal("12", read.Version);
			Assert.Equal(new[] { 2 }, read.Revisions.Select(r => r.Revision));
			manager.DeleteMedia(media);
			Assert.DoesNotContain(media, manager.ReadMedia());
			Assert.False(Directory.Exists(manager.MediaPathResolver.GetImportedMediaDirectoryPath(media.Id)));
		}

		[Fact]
		public void UpdateMediaConfig_MovesTheLibraryToTheNewFolder()
		{
			var manager = new AMUIDataManager(TestStore.NewEnvironmentId());
			var original = manager.MediaPathResolver.MediaPath;
			var folder = TestStore.NewFolder();
			var media = NewMedia(1);
			try
			{
				manager.UpdateMediaConfig(folder);
				manager.UpdateMedia(media);

				Assert.True(File.Exists(Path.Combine(folder, media.Id.ToString(), "Media.xml")));
				// The new root is shared: a manager for a different environment sees the same
				// MediaPath.
				Assert.Equal(folder, new AMUIDataManager(TestStore.NewEnvironmentId()).MediaPathResolver.MediaPath);
				Assert.Equal(new[] { media }, manager.ReadMedia());
			}
			finally
			{
				// The old root is restored even on failure. After the switch back, the item
				// written under the test folder no longer appears.
				manager.UpdateMediaConfig(original);
			}
			Assert.DoesNotContain(media, manager.ReadMedia());
		}

		[Fact]
		public void UpdateMedia_IsFalse_WhenTheMediaFolderCannotBeMade()
		{
			var manager = new AMUIDataManager(TestStore.NewEnvironmentId());
			var media = NewMedia();
			Directory.CreateDirectory(manager.MediaPathResolver.MediaPath);
			// A file sits where the media folder should be, so the folder cannot be made and
			// UpdateMedia returns false rather than throwing.
			File.WriteAllText(manager.MediaPathResolver.GetImportedMediaDirectoryPath(media.Id), "not a folder");

			Assert.False(manager.UpdateMedia(media));
		}

		[Fact]
		public void RevisionAndMediaFolder_AreFoundFromAPathInARevision_AndEmptyOutsideIt()
		{
			var manager = new AMUIDataManager(TestStore.NewEnvironmentId());
			var media = NewMedia(3);
			var revisionPath = manager.GetPackageMediaRevisionPath(media.Revisions[0]);
			var setup = Path.Combine(revisionPath, "x86", "setup.exe");

			// A path two levels below revision 3's folder maps back to that folder, and the
			// revision folder maps to the media folder. A wrong media id, or a path that is not
			// inside a revision, gives an empty string.
			Assert.Equal(revisionPath, manager.GetRevisionFolder(media.Id, setup));
			Assert.Equal(manager.MediaPathResolver.GetImportedMediaDirectoryPath(media.Id), manager.GetMediaFolder(media, revisionPath));
			Assert.Equal(string.Empty, manager.GetRevisionFolder(Guid.NewGuid(), setup));
			Assert.Equal(string.Empty, manager.GetMediaFolder(media, manager.MediaPathResolver.GetImportedMediaDirectoryPath(media.Id)));
		}
	}
}
