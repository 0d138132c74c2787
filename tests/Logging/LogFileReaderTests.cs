/*
 * Checks LogFileReader, which turns log files into entries and pages through the logs of one
 * computer. A computer's logs sit under logging/systems/<computer id> in its environment folder.
 * The reader starts from the newest log and skips names that do not parse as Event_timestamp. It
 * also skips SystemEventLog files unless ExcludeSystemEventLog is cleared. GetActiveLog instead
 * reads the newest log from the agent's Logging folder on the computer's C$ share.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BraviDor.Logging;
using Xunit;
using Credentials = BraviDor.Data.Types.Credentials;

namespace BraviDor.Tests.Logging
{
	public class LogFileReaderTests
	{
		/// <summary>
		/// Writes a log file whose last write time is the given day of January 2024.
		/// </summary>
		private static void WriteLog(string folder, string name, int day, string text = "[2024-01-31 13:05:09] done")
		{
			var path = Path.Combine(folder, name);
			File.WriteAllText(path, text);
			// The day number sets each fixture's last write time, so a larger day is a newer file,
			// in the same order as the timestamps in the names.
			File.SetLastWriteTimeUtc(path, new DateTime(2024, 1, day));
		}

		[Fact]
		public async Task Read_SkipsBlankAndNulLines_AndKeepsLinesWithoutTimestamp()
		{
			var folder = TestStore.NewFolder();
			// The text mixes blank, whitespace-only and NUL-filled lines, which the reader drops,
			// with one line that has no timestamp, which it keeps as an Info entry.
			WriteLog(folder, "Backup_20240131130509.log", 1,
				"[2024-01-31 13:05:09] STATUS: started\n\n   \n\0\0\0\0\0\nthe copy step reported nothing\n[2024-01-31 13:05:10] error: disk full\n");

			var log = await new LogFileReader().Read(Path.Combine(folder, "Backup_20240131130509.log"));

			Assert.Equal("Backup", log.EventName);
			Assert.Equal(new DateTime(2024, 1, 31, 13, 5, 9), log.CreationDate);
			// A lowercase error prefix still yields the Error type.
			Assert.Equal(new[] { LogEntryType.Status, LogEntryType.Info, LogEntryType.Error }, log.Entries.Select(e => e.Type).ToArray());
			Assert.Equal("the copy step reported nothing", log.Entries[1].Text);
			Assert.Null(log.Entries[1].DateTime);
			Assert.Equal(new DateTime(2024, 1, 31, 13, 5, 10), log.Entries[2].DateTime);
		}

		[Fact]
		public async Task Read_OfAComputer_GivesTheNewestLog_AndPagesToOlderAndNewerOnes()
		{
			var environmentId = TestStore.NewEnvironmentId();
			var computerId = Guid.NewGuid();
			var folder = Path.Combine(TestStore.Central, environmentId.ToString(), "logging", "systems", computerId.ToString());
			Directory.CreateDirectory(folder);
			WriteLog(folder, "Install_20240101000000.log", 1);
			WriteLog(folder, "Backup_20240102000000.log", 2);
			WriteLog(folder, "Backup_20240103000000-2.log", 3);
			WriteLog(folder, "SystemEventLog_20240104000000.log", 4);
			WriteLog(folder, "notes.log", 5);
			var reader = new LogFileReader();

			// Trace: newest is the Backup -2 file, because the SystemEventLog file is excluded and
			// notes.log does not parse. Previous steps to the other Backup file and then to
			// Install. ReadNext from Install returns to the middle file.
			var newest = await reader.Read(environmentId, computerId);
			var previous = await reader.ReadPrevious(environmentId, computerId, newest.FileName);
			var oldest = await reader.ReadPrevious(environmentId, computerId, previous.FileName);
			var next = await reader.ReadNext(environmentId, computerId, oldest.FileName);

			Assert.Equal("Backup_20240103000000-2.log", newest.FileName);
			Assert.True(newest.HasPrevious);
			Assert.Equal("Backup_20240102000000.log", previous.FileName);
			Assert.True(previous.HasPrevious);
			Assert.Equal("Install_20240101000000.log", oldest.FileName);
			Assert.False(oldest.HasPrevious);
			Assert.Equal(previous.FileName, next.FileName);
			// Every returned log reports HasPrevious; only the oldest reports false.
			Assert.True(next.HasPrevious);

			// The last file on either side, and a name that is not a log file, have no neighbour.
			Assert.Null(await reader.ReadNext(environmentId, computerId, newest.FileName));
			Assert.Null(await reader.ReadPrevious(environmentId, computerId, oldest.FileName));
			Assert.Null(await reader.ReadPrevious(environmentId, computerId, "notes.log"));

			// With the flag cleared, the SystemEventLog file (day 4, the newest) becomes the
			// result.
			reader.ExcludeSystemEventLog = false;
			Assert.Equal("SystemEventLog_20240104000000.log", (await reader.Read(environmentId, computerId)).FileName);
		}

		[Fact]
		public async Task Read_OfAComputerWithoutLogs_GivesNull()
		{
			Assert.Null(await new LogFileReader().Read(TestStore.NewEnvironmentId(), Guid.NewGuid()));
		}

		[Fact]
		public async Task GetActiveLog_ReadsTheNewestLogOnTheAdminShare()
		{
			// The reader looks for the computer's logs under
			// /<name>/C$/ProgramData/BraviDor/Logging, so the test builds that tree; a unique name
			// keeps runs apart.
			var computerName = "bravidor-test-" + Guid.NewGuid().ToString("N");
			var bravidor = Path.Combine("/", computerName, "C$", "ProgramData", "BraviDor");
			var logging = Path.Combine(bravidor, "Logging");
			Directory.CreateDirectory(logging);
			try
			{
				WriteLog(logging, "Install_20240101000000.log", 1);
				WriteLog(logging, "Backup_20240102000000.log", 2);
				var reader = new LogFileReader();

				var log = await reader.GetActiveLog(computerName, new Credentials { UserName = @"DOMAIN\admin", Password = "secret" });

				// Of the two files, the newer one is read, and its single timestamped line yields
				// the text done.
				Assert.Equal("Backup_20240102000000.log", log.FileName);
				Assert.Equal("done", log.Entries.Single().Text);

				// Without a Logging folder there is no log; without a BraviDor folder the computer has no agent.
				Directory.Delete(logging, true);
				// A missing Logging folder gives null. A missing BraviDor folder throws an
				// Exception instead.
				Assert.Null(await reader.GetActiveLog(computerName, new Credentials { UserName = "admin", Password = "secret" }));
				Directory.Delete(bravidor, true);
				await Assert.ThrowsAsync<Exception>(() => reader.GetActiveLog(computerName, new Credentials { UserName = "admin", Password = "secret" }));
			}
			finally
			{
				// Removes the whole tree, including the computer-named root folder.
				Directory.Delete(Path.Combine("/", computerName), true);
			}
		}
	}
}
