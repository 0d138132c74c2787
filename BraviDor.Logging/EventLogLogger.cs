/*
 * Writes messages to the Windows event log named AM under a source that defaults to AmSource; the
 * string and LogMessage overloads and the error method all funnel into one private writer that
 * registers the source when needed.
 */
using System;
using System.Diagnostics;

namespace BraviDor.Logging
{
    public class EventLogLogger : ILogger
    {
        private string _eventSourceName;
        private const string LogName = "AM";

        internal EventLogLogger()
        {
            InitializeLogger("AmSource");
        }

        internal EventLogLogger(string source)
        {
            InitializeLogger(source);
        }

        private void InitializeLogger(string eventSourceName = "AmSource")
        {
            _eventSourceName = eventSourceName;
        }

        public void WriteToLog(string logEntry)
        {
            WriteToLog(logEntry, EventLogEntryType.Information);
        }

        public void WriteToLog(LogMessage message)
        {
            WriteToLog(message.Message, message.Type);
        }

        /// <summary>
        /// If the source is not yet registered, it is first registered under the AM log, so the
        /// entry always has a registered source to write under.
        /// </summary>
        private void WriteToLog(string message, EventLogEntryType type)
        {
            if (EventLog.SourceExists(_eventSourceName) == false)
            {
                EventLog.CreateEventSource(_eventSourceName, LogName);
            }

            EventLog.WriteEntry(_eventSourceName, message, type);
        }

        public void WriteErrorToLog(string message)
        {
            WriteToLog(message, EventLogEntryType.Error);
        }

        public void ClearLog()
        {
            // Clears the whole AM log, including entries written by other sources registered to
            // it.
            var log = new EventLog(LogName);
            log.Clear();
            log.Close();
        }
    }
}
