using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraviDor.Data.Types;

namespace BraviDor.Logging
{
    /// <summary>
    /// Represents a single AMMonitor log line.
    /// </summary>
    public class LogEntry
    {
        /// <summary>
        /// Timestamp
        /// </summary>
        public DateTime? DateTime { get; set; }

        /// <summary>
        /// Log line text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Entry type (ERROR, STAUS or INFO).
        /// </summary>
        public LogEntryType Type { get; set; }

        /// <summary>
        /// An entry without text is treated as empty even if it has a timestamp.
        /// </summary>
        public bool IsEmpty()
        {
            return string.IsNullOrEmpty(Text);
        }
    }

    /// <summary>
    /// Represents a AMMonitor log file
    /// </summary>
    public class LogFile
    {
        /// <summary>
        /// Log file name
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Full log file path and name
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Execution name
        /// </summary>
        public string EventName { get; set; }

        /// <summary>
        /// Creation date.
        /// </summary>
        public DateTime? CreationDate { get; set; }

        /// <summary>
        /// List of log entries
        /// </summary>
        public List<LogEntry> Entries { get; }

        /// <summary>
        /// Indicates whether this log file has a historical neighbor that can be read.
        /// </summary>
        public bool HasPrevious { get; set; }

        /// <summary>
        /// Entries has no setter, so callers add to this list rather than replacing it.
        /// </summary>
        public LogFile()
        {
            Entries = new List<LogEntry>();
        }
    }

    /// <summary>
    /// Paging contract: ReadNext and ReadPrevious take the current file name and return null when
    /// there is no neighbour.
    /// </summary>
    public interface ILogFileReader
    {
        Task<LogFile> Read(Guid environmentId, Guid computerId);

        Task<LogFile> ReadNext(Guid environmentId, Guid computerId, string fileName);

        Task<LogFile> ReadPrevious(Guid environmentId, Guid computerId, string fileName);

        Task<LogFile> GetActiveLog(string computerName, Credentials credentials);
    }
}
