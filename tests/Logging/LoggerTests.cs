/*
 * Checks both logging strategies. FileLogger writes timestamped lines that LogFileReader parses
 * back, and its ClearLog deletes the file. EventLogLogger, returned by LoggingFactory for a source
 * name, writes to the Windows event log named AM, and its ClearLog empties that log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BraviDor.Logging;
using Xunit;

namespace BraviDor.Tests.Logging
{
	public class LoggerTests
	{
		[Fact]
		public async Task FileLogger_WritesTimestampedLinesTheReaderParses_AndClears()
		{
			var path = Path.Combine(TestStore.NewFolder(), "Install_20240131130509.log");
			var logger = new FileLogger(path);

			logger.WriteToLog("started");
			logger.WriteToLog(new LogMessage { Message = "copying", Type = EventLogEntryType.Warning });
			// WriteErrorToLog prefixes the text with Error:, which is what the reader types as
			// Error.
			logger.WriteErrorToLog("disk full");

			var entries = (await new LogFileReader().Read(path)).Entries;
			Assert.Equal(new[] { "started", "copying", "Error: disk full" }, entries.Select(e => e.Text));
			Assert.Equal(LogEntryType.Error, entries[2].Type);
			// Timestamps are compared with UtcNow and accepted within one minute either side.
			Assert.InRange(entries[0].DateTime.Value, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));

			logger.ClearLog();
			Assert.False(File.Exists(path));
		}

		[Fact]
		public void FileLogger_WithoutPath_UsesLogFileInTheApplicationFolder()
		{
			var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LogFile.txt");
			// Activator with nonPublic true reaches the parameterless constructor, which is not
			// public; that instance logs to LogFile.txt in the application base folder.
			var logger = (FileLogger)Activator.CreateInstance(typeof(FileLogger), true);

			logger.WriteToLog("default file");

			// Only the end of the last line is checked, because the line starts with its
			// timestamp.
			Assert.EndsWith("default file", File.ReadAllLines(path).Last());
			logger.ClearLog();
			Assert.False(File.Exists(path));
		}

		[Fact]
		public void EventLogLogger_FromFactory_WritesToTheAMLog_AndClearsIt()
		{
			var logger = LoggingFactory.GetLoggingStrategy("BraviDorTests");

			logger.WriteToLog("service started");
			logger.WriteErrorToLog("service failed");

			// The factory's source is mapped to the log named AM on the local machine.
			Assert.Equal("AM", EventLog.LogNameFromSourceName("BraviDorTests", "."));
			using (var log = new EventLog("AM"))
			{
				var entries = log.Entries.Cast<EventLogEntry>().ToList();
				Assert.Contains(entries, e => e.Message == "service started" && e.EntryType == EventLogEntryType.Information);
				Assert.Contains(entries, e => e.Message == "service failed" && e.EntryType == EventLogEntryType.Error);
			}

			logger.ClearLog();
			using (var log = new EventLog("AM"))
			{
				Assert.Empty(log.Entries);
			}
		}

		[Fact]
		public void LoggingFactory_GivesTheDefaultEventLogger_OrNullForTwoArguments()
		{
			Assert.IsType<EventLogLogger>(LoggingFactory.GetLoggingStrategy());
			// With no argument the factory gives an EventLogLogger; with two arguments it gives
			// null.
			Assert.Null(LoggingFactory.GetLoggingStrategy("source", "another"));
		}
	}
}
