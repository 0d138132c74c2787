/*
 * Checks how AMUIDataManager imports files and folders into an environment's config/files store
 * and how GetPath and DataManager.GetImportedFileOrFolderPath find them. It also covers their
 * deletion and how MoveFilesTask copies a tree with progress reports and cancellation. NewTree
 * builds a source folder holding setup.msi at the root, sub/readme.txt and an empty sub/empty,
 * which every test copies or imports from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraviDor.Data;
using BraviDor.Data.Threading;
using BraviDor.Data.Types;
using BraviDor.UI.Data;
using Xunit;
using File = System.IO.File;

namespace BraviDor.Tests.Media
{
	public class ImportedFileTests
	{
		private static string NewTree()
		{
			var root = TestStore.NewFolder();
			Directory.CreateDirectory(Path.Combine(root, "sub", "empty"));
			File.WriteAllText(Path.Combine(root, "setup.msi"), "msi");
			File.WriteAllText(Path.Combine(root, "sub", "readme.txt"), "txt");
			return root;
		}

		[Fact]
		public void ImportFile_StoresACopyWhereGetPathFindsIt_AndDeleteImportedFileOrFolderRemovesIt()
		{
			var environmentId = TestStore.NewEnvironmentId();
			var manager = new AMUIDataManager(environmentId);
			var source = Path.Combine(NewTree(), "setup.msi");

			// The filter is a semicolon list of patterns that may contain spaces and is matched
			// case-insensitively, so *.MSI accepts setup.msi.
			var file = manager.ImportFile(source, "*.exe; *.MSI");
			var variable = new Variable { Type = typeof(ImportedFile), Value = file };

			Assert.Equal("msi", File.ReadAllText(manager.GetPath(file, environmentId)));
			// A DataManager with an empty second argument still resolves the stored path from the
			// variable's value.
			Assert.Equal(file.Path, new DataManager(environmentId, string.Empty).GetImportedFileOrFolderPath(variable));
			manager.DeleteImportedFileOrFolder(variable);
			// Deleting removes only the imported copy; the source file stays.
			Assert.False(File.Exists(file.Path));
			Assert.True(File.Exists(source));
		}

		[Fact]
		public void ImportFile_RefusesAFileTheFilterExcludes_AndStoresNothing()
		{
			var environmentId = TestStore.NewEnvironmentId();
			var manager = new AMUIDataManager(environmentId);

			// A file the filter excludes raises ArgumentException before anything is written, so
			// the files folder is not even created.
			Assert.Throws<ArgumentException>(() => manager.ImportFile(Path.Combine(NewTree(), "sub", "readme.txt"), "*.msi;*.exe"));

			Assert.False(Directory.Exists(Path.Combine(TestStore.Central, environmentId.ToString(), "config", "files")));
		}

		[Fact]
		public void ImportFile_TakesAnyFile_WithAnEmptyOrWildcardFilter()
		{
			var manager = new AMUIDataManager(TestStore.NewEnvironmentId());
			var source = Path.Combine(NewTree(), "sub", "readme.txt");

			// An empty filter and *.* both accept a .txt file.
			Assert.True(File.Exists(manager.ImportFile(source, string.Empty).Path));
			Assert.True(File.Exists(manager.ImportFile(source, "*.*").Path));
		}

		[Fact]
		public void ImportFolder_StoresTheTreeWhereGetPathFindsIt_AndDeleteImportedFolderRemovesIt()
		{
			var environmentId = TestStore.NewEnvironmentId();
			var manager = new AMUIDataManager(environmentId);

			var folder = manager.ImportFolder(NewTree(), Guid.NewGuid());

			var stored = manager.GetPath(folder, environmentId);
			Assert.Equal("txt", File.ReadAllText(Path.Combine(stored, "sub", "readme.txt")));
			// Empty folders are copied along with the files.
			Assert.True(Directory.Exists(Path.Combine(stored, "sub", "empty")));
			// This variable has no Type set, yet the folder path is still found from its value.
			Assert.Equal(folder.Path, new DataManager(environmentId, string.Empty).GetImportedFileOrFolderPath(new Variable { Value = folder }));
			manager.DeleteImportedFolder(folder);
			Assert.False(Directory.Exists(folder.Path));
		}

		[Fact]
		public void GetImportedFileOrFolderPath_IsEmpty_ForAValueThatWasNotImported()
		{
			var manager = new DataManager(TestStore.NewEnvironmentId(), string.Empty);

			// A plain Folder value that was not imported gives an empty string, not its own path.
			Assert.Equal(string.Empty, manager.GetImportedFileOrFolderPath(new Variable { Value = new Folder { Path = TestStore.Central } }));
		}

		[Fact]
		public async Task MoveFilesTask_CopiesTheTree_ReportingEachFileAndTheEnd()
		{
			var manager = new AMUIDataManager(TestStore.NewEnvironmentId());
			var target = Path.Combine(TestStore.NewFolder(), "copy");
			var reports = new List<ProgressInfo>();

			await manager.MoveFilesTask(NewTree(), target, reports.Add, CancellationToken.None);

			Assert.Equal("txt", File.ReadAllText(Path.Combine(target, "sub", "readme.txt")));
			Assert.True(Directory.Exists(Path.Combine(target, "sub", "empty")));
			// The two files give a report after each copy and then a final one with IsDone, so the
			// counts are 1, 2, 2 out of a total of 2.
			Assert.Equal(new long[] { 1, 2, 2 }, reports.Select(r => r.CurrentCount));
			Assert.All(reports, r => Assert.Equal(2, r.TotalCount));
			Assert.Equal(new[] { false, false, true }, reports.Select(r => r.IsDone));
		}

		[Fact]
		public async Task MoveFilesTask_StopsBeforeTheNextFile_WhenCancelled()
		{
			var manager = new AMUIDataManager(TestStore.NewEnvironmentId());
			var target = Path.Combine(TestStore.NewFolder(), "copy");
			var cancellation = new CancellationTokenSource();

			// The callback cancels the token at the first report, so the copy stops before the
			// second file and throws; exactly one file is left in the target.
			await Assert.ThrowsAnyAsync<OperationCanceledException>(() => manager.MoveFilesTask(NewTree(), target, p => cancellation.Cancel(), cancellation.Token));

			Assert.Single(Directory.GetFiles(target, "*", SearchOption.AllDirectories));
		}
	}
}
