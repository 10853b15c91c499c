// Stand-in for the host tool platform's logging library (Vector.VTP.Core.Logging); not the host's.
// It writes time-stamped lines to one file per logger and prunes old log files.
namespace Vector.VTP.Core.Logging
{
    using System;
    using System.IO;
    using Vector.VTP.Core.Logging.Helper;
    using Vector.VTP.Core.Logging.Logger;

    /// <summary>
    /// How a logger writes: the source name put on each line.
    /// </summary>
    public class LogWriterConfiguration
    {
        public LogWriterConfiguration(string source)
        {
            Source = source;
        }

        public string Source { get; private set; }
    }

    public static class LogWriterConfigurationBuilder
    {
        public static LogWriterConfiguration CreateVTPCoreLogWriterConfiguration(string source)
        {
            return new LogWriterConfiguration(source);
        }
    }

    public static class LoggerBuilder
    {
        /// <summary>
        /// A logger that may be called from any thread, writing to the file (its folder is created).
        /// </summary>
        public static ILogger CreateThreadSafeLogger(LogWriterConfiguration configuration, LogFileInfo logFile, bool appendToFile, bool autoFlush)
        {
            Directory.CreateDirectory(logFile.Directory);
            var writer = new StreamWriter(logFile.FullPath, appendToFile) { AutoFlush = autoFlush };
            return new FileLogger(configuration.Source, writer);
        }

        private sealed class FileLogger : ILogger, IDisposable
        {
            private readonly string mSource;
            private TextWriter mWriter;

            public FileLogger(string source, TextWriter writer)
            {
                mSource = source;
                mWriter = writer;
            }

            public void Info(string message)
            {
                Write("INFO", message);
            }

            public void Dispose()
            {
                lock (this)
                {
                    mWriter?.Dispose();
                    mWriter = null;
                }
            }

            private void Write(string level, string message)
            {
                lock (this)
                {
                    mWriter?.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}", DateTime.Now, level, mSource, message);
                }
            }
        }
    }
}

namespace Vector.VTP.Core.Logging.Logger
{
    public interface ILogger
    {
        void Info(string message);
    }
}

namespace Vector.VTP.Core.Logging.Helper
{
    using System.IO;
    using System.Linq;
    using Vector.VTP.Core.Logging.Logger;

    /// <summary>
    /// A log file: its name (without extension) and folder.
    /// </summary>
    public class LogFileInfo
    {
        public const string Extension = ".log";

        public LogFileInfo(string fileName, string directory)
        {
            FileName = fileName;
            Directory = directory;
        }

        public string FileName { get; private set; }

        public string Directory { get; private set; }

        public string FullPath
        {
            get { return Path.Combine(Directory, FileName + Extension); }
        }
    }

    public static class LoggerUtil
    {
        /// <summary>
        /// Keeps the newest log files of the folder, up to the given count, and deletes the others.
        /// </summary>
        public static void DeleteOldLogFilesIfNecessary(string directory, ILogger logger, int filesToKeep)
        {
            if (!Directory.Exists(directory)) { return; }

            var oldFiles = new DirectoryInfo(directory).GetFiles("*" + LogFileInfo.Extension)
                .OrderByDescending(file => file.LastWriteTimeUtc)
                .Skip(filesToKeep);

            foreach (var file in oldFiles)
            {
                file.Delete();
                logger?.Info("Deleted old log file " + file.Name);
            }
        }
    }
}
