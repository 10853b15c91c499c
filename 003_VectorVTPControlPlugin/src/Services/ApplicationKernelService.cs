/*
 * Unpacks an application package (a zip archive) into a fresh temporary folder and turns its
 * config.xml plus "files" folder into VTP setup data, and does the same for each first-level
 * subfolder that is itself a package. Each accepted package becomes a SetupInfo in a queue,
 * weighted by an estimated size. AddApplication fills the queue, sums the sizes and starts the
 * first install through the supplied delegate. HandleApplicationInstallProgress is then fed the
 * device's per-app progress: it turns that into overall progress and starts the next queued
 * install each time one reaches 100. It must only be called while the queue is non-empty, because
 * it peeks at the head.
 */
namespace Vector.VTP.ControlPlugin.Services
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;
    using Ionic.Zip;
    using Vector.VTP.Control;
    using Vector.VTP.ControlPlugin.ViewModels;
    using Vector.VTP.ControlPlugin.Properties;

    /// <summary>
    /// Service class which provides methods to manage application installations on VTP devices.
    /// </summary>
    internal class ApplicationKernelService
    {
        /// <summary>
        /// Contains the total size of all applications which will be install in the current installation process.
        /// </summary>
        private long mTotalProgress;

        /// <summary>
        /// Contains the size of already installed applications in the current installation process.
        /// </summary>
        private long mOverallProgress;

        /// <summary>
        /// Contains the applications that are already installed.
        /// </summary>
        private readonly IEnumerable<ApplicationFacade> mInstalled;

        /// <summary>
        /// Contains the setup information of the applications waiting to be installed.
        /// </summary>
        private readonly Queue<SetupInfo> mApplicationSetupInfos;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationKernelService"/> class.
        /// </summary>
        /// <param name="installed">Installed applications</param>
        public ApplicationKernelService(IEnumerable<ApplicationFacade> installed)
        {
            // Kept as the caller's enumerable and enumerated again on each name lookup, so it
            // reflects the collection's state at lookup time.
            mInstalled = installed;
            mApplicationSetupInfos = new Queue<SetupInfo>();
            mTotalProgress = 0;
            mOverallProgress = 0;
        }

        /// <summary>
        /// Gets or sets a function with which new applications can be installed on VTP device.
        /// </summary>
        private Action<VtpApplicationSetupInfo> StartInstall { get; set; }


        /// <summary>
        /// Handles the progress of an installation.
        /// </summary>
        /// <param name="progress">Installation’s progress, which was received through the VTP callback function.</param>
        /// <returns>Progress of the whole installation.</returns>
        public ushort HandleApplicationInstallProgress(ushort progress)
        {
            // The head of the queue is always the app currently installing, so its size is the
            // weight of the incoming percentage.
            var appSize = mApplicationSetupInfos.Peek().Size;
            // Computed before any dequeue, so a 100 for the current app counts its full size.
            // Example with queued sizes 3000 and 1000 (total 4000): progress 50 on the first gives
            // 0 + 3000*50/100 = 1500, and the method returns 1500*99/4000 = 37.
            var overAllSize = mOverallProgress + (appSize * progress) / 100;
            if (progress == 100)
            {
                // A finished app leaves the queue and its full size moves into the completed
                // total; the next app is started with the same delegate AddApplication stored.
                mApplicationSetupInfos.Dequeue();
                mOverallProgress += appSize;
                if (mApplicationSetupInfos.Any())
                {
                    StartInstall(mApplicationSetupInfos.Peek().VtpApplicationSetupInfo);
                }
                else
                {
                    // Only the completion of the last queued app reports 100.
                    return 100;
                }
            }

            // Scaling by 99 instead of 100 keeps the result below 100 until the queue is empty. In
            // the example, finishing the first app gives 3000*99/4000 = 74. The total is never
            // zero here, because every queued app weighs at least 1000.
            return (ushort)((overAllSize * 99) / mTotalProgress);
        }

        /// <summary>
        /// Builds a <see cref="SetupInfo"/> object from application information.
        /// </summary>
        /// <param name="path">The path of the extracted vtp file.</param>
        /// <param name="handleSetupInfo">When the information of <see cref="SetupInfo"/> from exist from app file was built successfully.</param>
        /// <param name="error">When the information of <see cref="SetupInfo"/> cannot to be built due to invalid content.</param>
        private void GetApplicationSetupInfo(string path, Action<ApplicationConfig, SetupInfo> handleSetupInfo, out string error)
        {
            // An empty error means success; callers test it with string.IsNullOrEmpty.
            error = string.Empty;

            // Read config.xml (see schema for valid content)
            var configPath = Path.Combine(path, "config.xml");
            var filesDirectoryPath = Path.Combine(path, "files");

                // A package directory needs both config.xml and a "files" folder; without them
                // nothing is built and the callback is not invoked.
                if (!File.Exists(configPath) || !Directory.Exists(filesDirectoryPath))
            {
                error = Resources.ErrorMessageInvalidInstallationFileContent;
                return;
            }

            var serializer = new XmlSerializer(typeof(ApplicationConfig));
            ApplicationConfig applicationConfig;
            try
            {
                using (var fileStream = File.OpenRead(configPath))
                {
                    // With XmlResolver set to null, the reader resolves no external resources
                    // referenced by the document.
                    var xmlTextReader = new XmlTextReader(fileStream)
                    {
                        WhitespaceHandling = WhitespaceHandling.All,
                        Normalization = true,
                        XmlResolver = null
                    };

                    applicationConfig = (ApplicationConfig)serializer.Deserialize(xmlTextReader);
                    // Validate throws InvalidDataException on missing or illegal values. It also
                    // sets IsMultiExeApp, which the executable branch below reads, so it must run
                    // before that branch. A null result from the serializer skips validation and
                    // is reported further down.
                    applicationConfig?.Validate();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(Resources.TraceErrorMessageLoadingConfigFile, configPath, ex.Message);

                if (ex.InnerException != null)
                {
                    Trace.TraceError("Inner Exception: {0}", ex.InnerException);
                }

                error = Resources.ErrorMessageInvalidInstallationConfig;

                // Only validation failures add their own message to the generic error text; other
                // exceptions are only traced.
                if (ex is InvalidDataException)
                {
                    error += "\n" + ex.Message;
                }

                return;
            }

            if (applicationConfig == null)
            {
                error = Resources.ErrorMessageNoAppConfigFound;
                return;
            }

            // The defaults below fill every nullable setting, so the casts from nullable values
            // further down cannot fail. DisplayName and InstallationFolder fall back to Name.
            if (string.IsNullOrEmpty(applicationConfig.DisplayName))
            {
                applicationConfig.DisplayName = applicationConfig.Name;
            }

            if (!applicationConfig.InstallPartition.HasValue)
            {
                applicationConfig.InstallPartition = VInstallationPartition.All;
            }

            if (!applicationConfig.AutostartMode.HasValue)
            {
                applicationConfig.AutostartMode = VAutostartMode.Active;
            }

            if (!applicationConfig.Exclusive.HasValue)
            {
                applicationConfig.Exclusive = true;
            }

            if (applicationConfig.ExecArgs == null)
            {
                applicationConfig.ExecArgs = "";
            }

            if (applicationConfig.InstallationFolder == null)
            {
                applicationConfig.InstallationFolder = applicationConfig.Name;
            }

            if (!applicationConfig.RestartOn.HasValue)
            {
                applicationConfig.RestartOn = 0;
            }

            if (!applicationConfig.Hidden.HasValue)
            {
                applicationConfig.Hidden = false;
            }

            if (applicationConfig.MinVtpVersion != null)
            {
                var currentVtpVersion = Assembly.GetExecutingAssembly().GetName().Version;
                if (!Version.TryParse(applicationConfig.MinVtpVersion, out var minVtpVersion))
                {
                    Trace.TraceError("MinVtpVersion: {0}", applicationConfig.MinVtpVersion);
                    error = Resources.ErrorMessageInvalidInstallationConfig;
                    return;
                }

                if (minVtpVersion > currentVtpVersion)
                {
                    error = string.Format(Resources.ErrorMessageMinVtpVersion, applicationConfig.DisplayName, applicationConfig.MinVtpVersion);
                    return;
                }
            }

            // Generate VTPPackage file
            var vtpApplicationSetupInfo = new VtpApplicationSetupInfo();
            vtpApplicationSetupInfo.SetApplicationId(applicationConfig.Name);
            vtpApplicationSetupInfo.SetDisplayName(applicationConfig.DisplayName);
            vtpApplicationSetupInfo.SetAppInstallPartition((VInstallationPartition)applicationConfig.InstallPartition);
            vtpApplicationSetupInfo.SetInstallationFolder(applicationConfig.InstallationFolder);
            // Validate only checks that Version is present; System.Version must also be able to
            // parse it here.
            vtpApplicationSetupInfo.SetApplicationVersion(new Version(applicationConfig.Version));
            if (applicationConfig.IsMultiExeApp)
            {
                // In multi-executable mode each entry's alias, path, arguments and start settings
                // are copied as given, with none of the single-executable defaults.
                foreach (var executable in applicationConfig.Executables)
                {
                    var app = new VAppExecutableInformation
                    {
                        Alias = executable.Alias,
                        ExecPath = executable.ExecPath,
                        StartOptions = new VAppExecutableStartConfiguration()
                        {
                            RestartOn = executable.RestartOn,
                            CmdLineArgs = executable.CmdLineArgs,
                            AutoStartMode = executable.AutostartMode,
                        },
                    };
                    vtpApplicationSetupInfo.AddExecutable(app);
                }
            }
            else
            {
                var app = new VAppExecutableInformation
                {
                    Alias = applicationConfig.Name,
                    ExecPath = applicationConfig.ExecPath,
                    StartOptions = new VAppExecutableStartConfiguration()
                    {
                        RestartOn = (uint)applicationConfig.RestartOn,
                        CmdLineArgs = applicationConfig.ExecArgs,
                        AutoStartMode = (VAutostartMode)applicationConfig.AutostartMode,
                    }
                };

                // An empty ExecPath passes Validate but results in no executable being added.
                if (!string.IsNullOrEmpty(app.ExecPath))
                {
                    vtpApplicationSetupInfo.AddExecutable(app);
                }
            }

            if (applicationConfig.PluginPath != null)
            {
                vtpApplicationSetupInfo.SetPluginSubfolder(applicationConfig.PluginPath);
            }

            if (applicationConfig.RegistryValues != null)
            {
                foreach (var entry in applicationConfig.RegistryValues)
                {
                    vtpApplicationSetupInfo.AddRegistryEntry(entry);
                }
            }

            // Exclusive was defaulted to true above, so exclusive setup mode is enabled unless the
            // config sets it to false.
            if (applicationConfig.Exclusive.HasValue && applicationConfig.Exclusive.Value)
            {
                vtpApplicationSetupInfo.EnableExclusiveModeForSetup();
            }

            if (applicationConfig.AdditionalFolders != null)
            {
                foreach (var dataFolder in applicationConfig.AdditionalFolders)
                {
                    vtpApplicationSetupInfo.AddAdditionalFolder(dataFolder.Path, dataFolder.WriteFilterExclusion);
                }
            }

            if (!string.IsNullOrEmpty(applicationConfig.PostInstallTask))
            {
                vtpApplicationSetupInfo.SetPostInstallExe(applicationConfig.PostInstallTask);
            }

            // Add source files
            var files = GetFilesRecursive(filesDirectoryPath).ToList();
            // Size estimate in thousands of bytes, starting from a base of 1000 so that even an
            // empty package carries weight. Example: files of 2500 and 999 bytes give 1000 + 2 + 0
            // = 1002, because integer division drops remainders.
            var appSize = (long)1000;
            foreach (var file in files)
            {
                var fileInfo = new FileInfo(file.Item1);
                appSize += fileInfo.Length / 1000;
                // Each file is registered with its full path and its directory relative to
                // "files".
                vtpApplicationSetupInfo.AddSourceFile(file.Item1, file.Item2);
            }

            // Reached only when no error was set; the callback decides whether the package is
            // queued.
            handleSetupInfo(applicationConfig, new SetupInfo(vtpApplicationSetupInfo, appSize));
        }

        /// <summary>
        /// Including install process of new application on vector terminal service.
        /// </summary>
        /// <param name="path">Path of the archive to install</param>
        /// <param name="startInstall">Action of the bootstrapping the installation process on vector terminal service.</param>
        /// <param name="appUpdateCallback">Action for confirming the update of an installed application.</param>
        /// <param name="error">In case of an invalid application content, the function provides information about error.</param>
        public void AddApplication(string path, Action<VtpApplicationSetupInfo> startInstall, Func<ApplicationFacade, ApplicationConfig, bool> appUpdateCallback, out string error)
        {
            // Stored for HandleApplicationInstallProgress, which uses it to start each later
            // queued install.
            StartInstall = startInstall;
            error = string.Empty;

            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                error = Resources.ErrorMessageInvalidInstalltionPath;
                return;
            }

            // Zip support
            var dirPath = FilePathProvider.GetUniqueTempDirectoryPath();
            // The new folder becomes the plugin's current temporary VTP path before the archive is
            // checked.
            FilePathProvider.SetTempVTPPath(dirPath);

            if (!ZipFile.IsZipFile(path, true))
            {
                error = Resources.ErrorMessageInvalidInstalltionFormat;
                return;
            }
            else
            {
                using (var zipArchive = new ZipFile(path))
                {
                    foreach (var entry in zipArchive)
                    {
                        // Entries are extracted with their archive-relative paths under the
                        // temporary folder.
                        entry.Extract(dirPath);
                    }
                }
            }

            // For the top-level package, an installed app with the same Name (compared
            // case-insensitively) is only reinstalled if appUpdateCallback returns true. When no
            // callback is given, the package is always queued.
            GetApplicationSetupInfo(dirPath, (config, setupInfo) =>
            {
                var installedApplication = mInstalled.FirstOrDefault(a => string.Equals(a.Id, config.Name, StringComparison.OrdinalIgnoreCase));
                if ((installedApplication != null) && (appUpdateCallback != null) && !appUpdateCallback(installedApplication, config))
                {
                    return;
                }

                this.mApplicationSetupInfos.Enqueue(setupInfo);
            }, out error);

            if (string.IsNullOrEmpty(error))
            {
                // Nested packages are only looked for when the top-level package produced no
                // error.
                var directories = Directory.EnumerateDirectories(dirPath);
                foreach (var directory in directories)
                {
                    // Strips the temporary path and its separator to compare the bare folder name;
                    // the top-level "files" folder is never treated as a package.
                    if (directory.Substring(dirPath.Length + 1).Equals(@"files"))
                    {
                        continue;
                    }

                    if (File.Exists(Path.Combine(directory, "config.xml")) && Directory.Exists(Path.Combine(directory, "files")))
                    {
                        GetApplicationSetupInfo(directory, (config, setupInfo) =>
                        {
                            var installedApplication = mInstalled.FirstOrDefault(a => string.Equals(a.Id, config.Name, StringComparison.OrdinalIgnoreCase));
                            // Nested packages skip the confirmation callback. An installed app is
                            // only replaced by a strictly newer version: installed 1.2.0 with
                            // nested 1.2.0 is skipped, 1.3 is queued. An unparseable version is
                            // always queued.
                            if ((installedApplication != null) && Version.TryParse(config.Version, out var configVersion) && configVersion <= installedApplication.Version)
                            {
                                return;
                            }

                            this.mApplicationSetupInfos.Enqueue(setupInfo);
                        }, out error);

                        // The first nested error stops the scan; packages queued before it stay in
                        // the queue, but the check below then keeps any install from starting.
                        if (!string.IsNullOrEmpty(error))
                        {
                            break;
                        }
                    }
                }
            }

            // The total is summed over every queued package before the first install starts. Only
            // the head is started here; the rest follow one by one from
            // HandleApplicationInstallProgress.
            if (string.IsNullOrEmpty(error) && mApplicationSetupInfos.Any())
            {
                foreach (var entity in this.mApplicationSetupInfos)
                {
                    mTotalProgress += entity.Size;
                }

                StartInstall(mApplicationSetupInfos.Peek().VtpApplicationSetupInfo);
            }
        }

        /// <summary>
        /// Service method to get all files recursive in a specified folder.
        /// </summary>
        /// <param name="directoryPath">Base path to the folder.</param>
        /// <param name="currentDirectory">Current directory of recursion process.</param>
        /// <returns>All files of specified folder.</returns>
        private static IEnumerable<Tuple<string, string>> GetFilesRecursive(string directoryPath, string currentDirectory = @"")
        {
            // Returns pairs of full file path and directory relative to the starting folder, which
            // is "" at the top. Subfolders come first, depth-first, then the files of the current
            // level. Example: files/a.txt and files/bin/b.dll yield (…\bin\b.dll, "bin") and then
            // (…\a.txt, "").
            List<Tuple<string, string>> paths = new List<Tuple<string, string>>();

                var subfolders = Directory.EnumerateDirectories(directoryPath);
            foreach (var subfolder in subfolders)
            {
                if (subfolder == null)
                {
                    continue;
                }

                // The relative path is extended by the subfolder's own name for the recursive
                // call.
                var newDirectory = Path.Combine(currentDirectory, Path.GetFileName(subfolder));
                paths.AddRange(GetFilesRecursive(subfolder, newDirectory));
            }

            foreach (var file in Directory.EnumerateFiles(directoryPath))
            {
                var tuple = new Tuple<string, string>(file, currentDirectory);
                paths.Add(tuple);
            }

            return paths;
        }
    }
}
