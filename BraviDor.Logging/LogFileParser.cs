/*
 * Turns raw log text into structured data: ParseLine splits a line into an optional timestamp,
 * trimmed text and an entry type chosen from its prefix, and ParseFileName extracts the event name
 * and creation time from a log file name. LogFileReader calls both while loading a file.
 */
using System;
using System.Text.RegularExpressions;

namespace BraviDor.Logging
{
    public class LogFileParser
    {
        private const string TimestampRegex = @"^\[(\d\d\d\d)-(0[1-9]|1[012])-(0[1-9]|[12][0-9]|3[01]) ([0-1][0-9]|2[0-3]):[0-5]\d:[0-5]\d\]$";
        /// <summary>
        /// Length of a bracketed yyyy-MM-dd HH:mm:ss stamp: 19 characters plus two brackets.
        /// </summary>
        private const int TimestampLength = 21;

        public static LogEntry ParseLine(string rawLine)
        {
            var entry = new LogEntry();

            // Empty or shorter lines return an entry with null Text, which LogFileReader drops
            // through IsEmpty.
            if (!string.IsNullOrEmpty(rawLine) && rawLine.Length >= TimestampLength)
            {
                var timestampString = rawLine.Substring(0, TimestampLength);

                var regex = new Regex(TimestampRegex);

                DateTime localTimestamp;

                // The brackets are stripped before parsing; if the regex or the parse fails, the
                // whole trimmed line becomes the text and DateTime stays null.
                if (regex.IsMatch(timestampString) &&
                    DateTime.TryParse(timestampString.Substring(1, timestampString.Length - 2),
                        out localTimestamp) &&
                    localTimestamp != DateTime.MinValue)
                {
                    entry.DateTime = localTimestamp;
                    entry.Text = rawLine.Substring(TimestampLength).Trim();
                }
                else
                {
                    entry.Text = rawLine.Trim();
                }

                entry.Type = GetLogEntryType(entry.Text);
            }

            return entry;
        }

        private static LogEntryType GetLogEntryType(string text)
        {
            var result = LogEntryType.Info;

            if (text.StartsWith("ERROR:", StringComparison.InvariantCultureIgnoreCase))
            {
                result = LogEntryType.Error;
            }
            else if (text.StartsWith("STATUS:", StringComparison.InvariantCultureIgnoreCase))
            {
                result = LogEntryType.Status;
            }

            return result;
        }

        public static Tuple<string, DateTime> ParseFileName(string fileName)
        {
            var matches = Regex.IsMatch(fileName, FileLoggerConfiguration.LogFileNameRegex);

            if (matches)
            {
                // The pattern allows only letters before a single underscore, so the split yields
                // the event name and a part whose first 14 digits are yyyyMMddHHmmss; any -n
                // suffix and the .log extension are ignored.
                var nameParts = fileName.Split('_');

                var eventName = nameParts[0];
                var time = nameParts[1];

                var logFileTime = new DateTime(int.Parse(time.Substring(0, 4)),
                    int.Parse(time.Substring(4, 2)),
                    int.Parse(time.Substring(6, 2)),
                    int.Parse(time.Substring(8, 2)),
                    int.Parse(time.Substring(10, 2)),
                    int.Parse(time.Substring(12, 2)));

                return new Tuple<string, DateTime>(eventName, logFileTime);
            }

            return null;
        }
    }
}
