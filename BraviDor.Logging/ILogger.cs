using System.Diagnostics;

namespace BraviDor.Logging
{
    /// <summary>
    /// Common Logger interface
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Writes a logEntry to the logging output (implementation defined)
        /// </summary>
        /// <param name="logEntry"></param>
        void WriteToLog(string logEntry);

        /// <summary>
        /// Writes a logEntry and specified evenType to the logging output (implementation defined)
        /// </summary>
        /// <param name="message"></param>
        void WriteToLog(LogMessage message);

        /// <summary>
        /// Writes errors messages to the logging output
        /// </summary>
        /// <param name="errorMessage"></param>
        void WriteErrorToLog(string errorMessage);

        /// <summary>
        /// Clears the logging output
        /// </summary>
        void ClearLog();
    }

    /// <summary>
    /// Log message
    /// </summary>
    public struct LogMessage
    {
        /// <summary>
        /// The type of log mesaage (information, error or warning).
        /// </summary>
        public EventLogEntryType Type { get; set; }

        /// <summary>
        /// String data of a log message.
        /// </summary>
        public string Message { get; set; }
    }
}
