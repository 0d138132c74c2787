namespace BraviDor.Logging
{
    /// <summary>
    /// Describes the type of log entry.
    /// </summary>
    public enum LogEntryType
    {
        /// <summary>
        /// Default for lines without an ERROR: or STATUS: prefix.
        /// </summary>
        Info,
        Status,
        Error
    }
}
