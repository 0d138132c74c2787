/*
 * Constants shared by the file logger, LogFileParser and LogFileReader for timestamps and log file
 * names.
 */
namespace BraviDor.Logging
{
    public static class FileLoggerConfiguration
    {
        public const string LogEntryDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        public const string LogFileNameRegex = @"^[A-Za-z]+_[0-9]{14}(\-[0-9]+)?(\.log)$";
        public const string SystemEventLogName = "SystemEventLog";
    }
}
