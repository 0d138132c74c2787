/*
 * Loads log files into LogFile objects, choosing which file to read by listing the matching .log
 * files in a directory ordered by last write time. Files come either from a per-environment,
 * per-computer folder under the central registry path, used to read the newest file or step to a
 * neighbour of a named file, or from a remote machine's ProgramData share reached with supplied
 * credentials. The listing filters by the file name pattern and can skip system event log files
 * through the ExcludeSystemEventLog flag, which callers set before reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BraviDor.Data;
using BraviDor.Utilities.Net;

namespace BraviDor.Logging
{
    public class LogFileReader: ILogFileReader
    {
        public bool ExcludeSystemEventLog = true;

        public async Task<LogFile> Read(string path)
        {
            var fileName = Path.GetFileName(path);
            var fileNameInfo = LogFileParser.ParseFileName(fileName);

            var logFile = new LogFile
            {
                FullName = path,
                FileName = fileName,
                EventName = fileNameInfo?.Item1,
                CreationDate = fileNameInfo?.Item2
            };

            // FileShare.ReadWrite lets the file be read while another process still has it open
            // for writing.
            using (var streamReader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string line;
                while ((line = await streamReader.ReadLineAsync()) != null)
                {
                    // Lines that are blank after removing whitespace and null characters are
                    // skipped without parsing.
                    if (string.IsNullOrEmpty(line.Trim().Trim('\0')))
                        continue;

                    var logEntry = LogFileParser.ParseLine(line);

                    if (!logEntry.IsEmpty())
                        logFile.Entries.Add(logEntry);
                }
            }

            return logFile;
        }

        public async Task<LogFile> Read(Guid environmentId, Guid computerId)
        {
            LogFile result = null;

            var files = GetLogFiles(environmentId, computerId, true).ToList();

            if (files.Any())
            {
                result = await Read(files[0].FullName);
                // The list is newest first, so any second file is an older one the caller can step
                // back to.
                result.HasPrevious = (files.Count > 1);
            }

            return result;
        }

        public Task<LogFile> ReadNext(Guid environmentId, Guid computerId, string fileName)
        {
            return ReadNeighbor(environmentId, computerId, fileName, true);
        }

        public Task<LogFile> ReadPrevious(Guid environmentId, Guid computerId, string fileName)
        {
            return ReadNeighbor(environmentId, computerId, fileName, false);
        }

        private async Task<LogFile> ReadNeighbor(Guid environmentId, Guid computerId, string fileName, bool next)
        {
            LogFile result = null;

            // Next lists newest first and previous lists oldest first, so in both cases index
            // minus one is the wanted neighbour; with files A, B, C from oldest, reading next from
            // B gets C and previous from B gets A.
            var files = GetLogFiles(environmentId, computerId, next).ToList();

            var currentFile = files.FirstOrDefault(f => string.Equals(f.Name, fileName, StringComparison.InvariantCultureIgnoreCase));

            if (currentFile != null)
            {
                var currentFileIndex = files.IndexOf(currentFile);

                // Index zero has no neighbour in that direction, and an unknown file name also
                // yields null.
                if (currentFileIndex > 0)
                {
                    result = await Read(files[currentFileIndex - 1].FullName);
                    result.HasPrevious = next ? (currentFileIndex < files.Count) : (currentFileIndex > 1);
                }
            }

            return result;
        }

        public async Task<LogFile> GetActiveLog(string computerName, Data.Types.Credentials credentials)
        {
            var path = $"\\\\{computerName}\\C$\\ProgramData\\BraviDor";
            LogFile result = null;

            var credentialParts = credentials.UserName.Split('\\');
            NetworkCredential networkCredentials;

            if (credentialParts.Length > 1)
            {
                networkCredentials =
                    new NetworkCredential(userName: credentialParts[1], password: credentials.Password, domain: credentialParts[0]);
            }
            else
            {
                networkCredentials =
                    new NetworkCredential(userName: credentials.UserName, password: credentials.Password);
            }

            // The directory checks and the read all happen inside this block, before the
            // connection object is disposed.
            using (new SmbConnection(path, networkCredentials))
            {
                var logPath = $"\\\\{computerName}\\C$\\ProgramData\\BraviDor\\Logging";

                // A missing BraviDor folder throws, but a missing Logging folder only returns
                // null.
                if (!Directory.Exists(path))
                    throw new Exception($"{path} does not exist");

                if (Directory.Exists(logPath))
                {
                    var files = GetLogFiles(logPath, true).ToList();

                    if (files.Any())
                    {
                        // Only the most recently written file is read.
                        result = await Read(files[0].FullName);
                    }
                }
            }

            return result;
        }

        private IEnumerable<FileInfo> GetLogFiles(Guid environmentId, Guid computerId, bool descending = false)
        {
            var logDirectoryName = Data.Registry.GetCentralPath();

            // The folder is built from the central path, the environment id, logging\systems and
            // the computer id.
            var path = $"{logDirectoryName}\\{environmentId}\\logging\\systems\\{computerId}";

            return GetLogFiles(path, descending);
        }

        private IEnumerable<FileInfo> GetLogFiles(string logDirectoryPath, bool descending = false)
        {
            IEnumerable<FileInfo> fileInfos = Enumerable.Empty<FileInfo>();
            var directoryInfo = new DirectoryInfo(logDirectoryPath);

            // Only include valid log files
            if (directoryInfo.Exists)
            {
                fileInfos = directoryInfo.GetFiles()
                    .Where(f => Regex.IsMatch(f.Name, FileLoggerConfiguration.LogFileNameRegex));

                // Conditionally exclude system event log
                if (ExcludeSystemEventLog)
                {
                    fileInfos = fileInfos.Where(
                        f =>
                            !f.Name.StartsWith(FileLoggerConfiguration.SystemEventLogName,
                                StringComparison.InvariantCultureIgnoreCase));
                }
            }

            // Ordering uses the file system's last write time, not the timestamp in the file name.
            if (!descending)
                return fileInfos.OrderBy(file => file.LastWriteTimeUtc);
            else
                return fileInfos.OrderByDescending(file => file.LastWriteTimeUtc);
        }
    }
}
