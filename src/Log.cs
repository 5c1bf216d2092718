/*
 * Appends timestamped lines to a per-day log file in a Logs subfolder through one shared instance.
 * InstanceUsingFolderAndFilePrefix must run before Print. Until then the folder is null,
 * Path.Combine throws, and Print only echoes the exception message to the console. Each write
 * reopens the file in append mode, and all failures are swallowed.
 */
using System;
using System.IO;

namespace ADLDownload
{
    public enum LogType
    {
        Debug,
        General,
        Error
    }

    public class Log
    {
        private const string Logs = "Logs";

        private string loggingFolder;

        private string logFilePrefix;

        private LogType minLogLevel;

        private static readonly Log instance = new Log();

        public static Log Instance
        {
            get
            {
                return instance;
            }
        }

        private Log()
        {
            // Debug is the lowest LogType value, so at this level no message is filtered out.
            minLogLevel = LogType.Debug;
        }

        public static Log InstanceUsingFolderAndFilePrefix(string loggingDir, string logFilePrefix)
        {
            Instance.loggingFolder = Path.Combine(loggingDir, Logs);
            Instance.logFilePrefix = logFilePrefix;
            Instance.CreateLogsFolder(Instance.loggingFolder);
            return Instance;
        }

        /// <summary>
        /// Errors while creating the folder are ignored; Print then fails on its own writes and
        /// reports them to the console.
        /// </summary>
        private void CreateLogsFolder(string folderPath)
        {
            try
            {
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
            }
            catch
            {
            }
        }

        public void Print(string message, LogType logType = LogType.General, long handle = 0L)
        {
            try
            {
                if (logType < minLogLevel)
                {
                    return;
                }
                DateTime now = DateTime.Now;
                // One file per day, named with the prefix, then dd-MM-yyyy, then .log, so logging
                // moves to a new file when the local date changes.
                string logFilePath = Path.Combine(loggingFolder, string.Format("{0}{1}.log", logFilePrefix, now.ToString("dd-MM-yyyy")));
                if (!File.Exists(logFilePath))
                {
                    File.Create(logFilePath).Close();
                }
                string handleText = string.Empty;
                // A handle of 0 means no ID column; for handle 7 a line reads the time, the arrow,
                // then "ID: 7", a tab and the message.
                if (handle != 0L)
                {
                    handleText = string.Format("ID: {0}\t", handle);
                }
                using (FileStream fileStream = new FileStream(logFilePath, FileMode.Append))
                {
                    using (StreamWriter streamWriter = new StreamWriter(fileStream))
                    {
                        streamWriter.WriteLine(string.Format("{0}  -->  {1}{2}", now.ToString("HH:mm:ss"), handleText, message));
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
