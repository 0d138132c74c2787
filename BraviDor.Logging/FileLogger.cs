/*
 * Appends timestamped lines to a text file, by default LogFile.txt in the application base
 * directory; each write opens, appends and closes the file, and ClearLog deletes it so the next
 * write starts a new one.
 */
using System;
using System.IO;

namespace BraviDor.Logging
{
    public class FileLogger : ILogger
    {
        private string _filePath;

        private const string Error = "Error";

        internal FileLogger()
        {
            InitializeFile();
        }

        public FileLogger(string path)
        {
            _filePath = path;
        }

        private void InitializeFile()
        {
            this._filePath = string.Format("{0}\\{1}", AppDomain.CurrentDomain.BaseDirectory, "LogFile.txt");
        }

        public void WriteToLog(string logEntry)
        {
            try
            {
                var sw = new StreamWriter(this._filePath, true);
                // The bracketed UTC stamp uses the format LogFileParser.ParseLine recognises, so
                // these lines parse with a timestamp.
                sw.WriteLine("[{0}] {1}", DateTime.UtcNow.ToString(FileLoggerConfiguration.LogEntryDateTimeFormat), logEntry);
                sw.Flush();
                sw.Close();
            }
            catch
            {
            }
        }

        public void WriteToLog(LogMessage message)
        {
            WriteToLog(message.Message);
        }

        public void WriteErrorToLog(string errorMessage)
        {
            // The Error: prefix makes the parser classify the line as an error, because it matches
            // ERROR: case-insensitively.
            WriteToLog($"{Error}: {errorMessage}");
        }

        public void ClearLog()
        {
            if (File.Exists(_filePath))
            {
                File.Delete(_filePath);
            }
        }
    }
}
