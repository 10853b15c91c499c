namespace Vector.VTP.ControlPlugin.Services
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using Vector.VTP.ControlPlugin.Properties;

    /// <summary>
    /// Provides utility functions to access certain file and directory paths used in this plugin
    /// </summary>
    public static class FilePathProvider
    {
        /// <summary>
        /// Contains the path of the current temporary directory.
        /// </summary>
        private static string mTempVtpPath;

        /// <summary>
        /// Stores the directory of the current extraction. The value is process-wide, and the last
        /// call wins.
        /// </summary>
        public static void SetTempVTPPath(string path)
        {
            mTempVtpPath = path;
        }

        /// <summary>
        /// Gets the path of the current temporary directory.
        /// </summary>
        /// <returns>The path of the current temporary directory</returns>
        public static string GetTempVTPPath()
        {
            return mTempVtpPath;
        }

        /// <summary>
        /// Provides unique temporary directory path. This directory may be used for
        /// storing installation-specific temporary data.
        /// After calling this method, the caller is responsible for cleaning up this directory once it's not needed anymore
        /// manually.
        /// </summary>
        /// <returns>A path to a unique directory in the host's user temporary folder</returns>
        public static string GetUniqueTempDirectoryPath()
        {
            // All temporary directories sit under one VTP folder, which is where
            // RemoveAllTempDirectories looks for them.
            var tmpPath = Path.Combine(Path.GetTempPath(), @"VTP" );

            // Creation failures are ignored here and below, so the returned path may not exist.
            if (!string.IsNullOrEmpty(tmpPath) && !Directory.Exists(tmpPath))
            {
                try
                {
                    Directory.CreateDirectory(tmpPath);
                }
                catch (Exception)
                {
                }
            }

            string path;
            // Retries with a new random number until the name is not yet on disk.
            do
            {
                var random = new Random();
                path = Path.Combine(tmpPath, random.Next().ToString(CultureInfo.InvariantCulture));
            }
            while (Directory.Exists(path));

            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception)
            {
            }

            return path;
        }

        public static void RemoveAllTempDirectories()
        {
            var parentDir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), @"VTP"));
            if (parentDir.Exists)
            {
                // Each subfolder is deleted with its contents. A folder that fails to delete is
                // logged, and the remaining ones are still tried.
                foreach (var dir in parentDir.EnumerateDirectories())
                {
                    try
                    {
                        if (dir.Exists)
                        {
                            dir.Delete(true);
                        }
                    }
                    catch (Exception)
                    {
                        Trace.TraceWarning(Resources.ErrorMessageDeleteTmpDir, dir);
                    }
                }
            }
        }

        /// <summary>
        /// Generates a unique log file name based on the current time in the format yyyyMMdd_HHmmssfff
        /// </summary>
        /// <param name="name">Prefix name that'll be added behind the time stamp</param>
        /// <returns>Unique log file name in the format yyyyMMdd_HHmmssfff_{prefixName}_Log</returns>
        public static string GenerateUniqueTraceLogFileName(string name)
        {
            // Unique only to the millisecond, so two calls with the same name in the same
            // millisecond produce the same file name.
            return string.Format(CultureInfo.CurrentCulture, "{0:yyyyMMdd_HHmmssfff}_{1}_Log", DateTime.Now, name);
        }
    }
}
