/*
 * Checks LogFileParser on single lines and on file names. A bracketed timestamp at the start of a
 * line becomes the entry time and the rest becomes its text, with the type taken from the leading
 * word. A file name of the form Event_yyyyMMddHHmmss, with an optional -n suffix, splits into
 * event and time; any other name gives null.
 */
using System;
using BraviDor.Logging;
using Xunit;

namespace BraviDor.Tests.Logging
{
	public class LogFileParserTests
	{
		[Fact]
		public void ParseLine_ReadsTimestampAndType()
		{
			var entry = LogFileParser.ParseLine("[2024-01-31 13:05:09] ERROR: disk full");

			Assert.Equal(new DateTime(2024, 1, 31, 13, 5, 9), entry.DateTime);
			Assert.Equal("ERROR: disk full", entry.Text);
			Assert.Equal(LogEntryType.Error, entry.Type);
		}

		[Fact]
		public void ParseLine_KeepsALineWithoutTimestampWhole()
		{
			var entry = LogFileParser.ParseLine("  STATUS: installing package 4  ");

			// Without a timestamp the time is null, and only the surrounding spaces are trimmed
			// from the text.
			Assert.Null(entry.DateTime);
			Assert.Equal("STATUS: installing package 4", entry.Text);
			Assert.Equal(LogEntryType.Status, entry.Type);
		}

		[Fact]
		public void ParseFileName_GivesEventAndTime_OrNullForAnotherName()
		{
			var info = LogFileParser.ParseFileName("Backup_20240131130509-2.log");

			Assert.Equal("Backup", info.Item1);
			Assert.Equal(new DateTime(2024, 1, 31, 13, 5, 9), info.Item2);
			Assert.Null(LogFileParser.ParseFileName("Backup_2024.log"));
		}
	}
}
