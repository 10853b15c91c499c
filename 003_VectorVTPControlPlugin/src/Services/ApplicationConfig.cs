namespace Vector.VTP.ControlPlugin.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;
    using Vector.VTP.Control;

    /// <summary>
    /// Used for (de)serializing the config.xml of an application
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class ApplicationConfig
    {
        #region Public Methods

        /// <summary>
        /// Validates config against schema requirements.
        /// </summary>
        /// <exception cref="InvalidDataException">Unmatched config with schema requirements.</exception>
        public void Validate()
        {
            // Checks run in this order and stop at the first failure. Name must be non-null before
            // the regex below, which throws on null. Empty strings pass every presence check.
            if (Name == null)
            {
                throw new InvalidDataException("<Name> is missing");
            }

            // Only presence is checked here. The format is parsed later, when the setup info is
            // built.
            if (Version == null)
            {
                throw new InvalidDataException("<Version> is missing");
            }

            // A missing or empty Executables list means single-executable mode, which then
            // requires the top-level ExecPath.
            if (Executables == null || Executables.Count <= 0)
            {
                // IsMultiExeApp is derived here and overwrites any value read from XML, so it is
                // meaningful only after Validate has run.
                IsMultiExeApp = false;
                if (ExecPath == null)
                {
                    throw new InvalidDataException("<Executables> or <ExecPath> is missing");
                }
            }
            else
            {
                IsMultiExeApp = true;
                // Each executable needs both an Alias and an ExecPath. Its own RestartOn,
                // arguments and autostart mode are used instead of the top-level ones.
                foreach (var exe in Executables)
                {
                    if (exe.Alias == null)
                    {
                        throw new InvalidDataException("<Alias> of executable is missing");
                    }

                    if (exe.ExecPath == null)
                    {
                        throw new InvalidDataException("<ExecPath> of executable is missing");
                    }
                }
            }

            // Name forbids dots and backslashes as well as reserved file name characters, so it
            // always forms a single folder name without an extension.
            string invalidCharMsg = "<{0}> contains at least one of the following illegal characters [\\<>:\"/|?*.].";

            // define regex
            Regex regex = new Regex(@"[\\<>:""/|?*.]");

            // check vor invalid chars
            if (regex.IsMatch(Name))
            {
                throw new InvalidDataException(string.Format(invalidCharMsg, "Name"));
            }

            // Unlike Name, backslashes are allowed here, so nested folders such as "Apps\MyApps"
            // pass. Dots stay forbidden, so no segment can be "." or "..". Null passes and is
            // later replaced by Name.
            if (this.InstallationFolder != null && new Regex(@"[<>:""/|?*.]").IsMatch(this.InstallationFolder))
            {
                throw new InvalidDataException("<InstallationFolder> contains at least one of the following illegal characters [<>:\"/|?*.].");
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets unique name of the application to install
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets readable name of the application to display in UI
        /// </summary>
        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the version of the application to install
        /// </summary>
        public string Version
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets execPath to use when ExecPath is not given
        /// </summary>
        public string ExecPath
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Executables information from config.xml
        /// </summary>
        [XmlArray("Executables")]
        [XmlArrayItem("Executable")]
        public List<ExeInfoHelper> Executables
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets list of arguments that shall become part of the execution of the application
        /// in vector terminal service.
        /// When ExecPath is not given, use ExecArgs instead
        /// </summary>
        public string ExecArgs
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets mode with which <see cref="ViewModels.ApplicationFacade.ExecPath">ExecPath</see> will be started.
        /// </summary>
        public VAutostartMode? AutostartMode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the restart setting of the executable when only a single executable is configured
        /// </summary>
        public uint? RestartOn
        {
            // Used only in single-executable mode. When absent, it becomes 0 while the setup info
            // is built.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the required vtp version in application
        /// </summary>
        public string MinVtpVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the installation folder path that is appended after "\programs\" in a VTP path.
        /// In case of just a folder name, the path consists of the installation root, "\programs\"
        /// and the given name. In case of a path of folders, it will be placed accordingly into
        /// a sub folder within program path.
        /// Will only be used if a folder name is to install to or e.g. "\content" in a computer with VTP device share content:
        /// target path is "\\ComputerName\v_tms$\content"
        /// e.g. "Apps\MyApps" in a computer with VTP control version 3.6:
        /// target path is "%LocalAPPDATA%\Vector\VTP\Programs\Apps\MyApps"
        /// </summary>
        public string InstallationFolder
        {
            // When absent, Name is used as the installation folder.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets sub folders (1 level) containing further plugins (their respective "PluginPath")
        /// </summary>
        public string PluginPath
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets where this application shall be installed
        /// </summary>
        public VInstallationPartition? InstallPartition
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether enable exclusive access mode for successful setup.<br />
        /// In exclusive access mode, all currently running applications on vector terminal service will be closed.<br />
        /// For setups that do not use exclusive access mode, it is mandatory to check if asking is required.
        /// </summary>
        public bool? Exclusive
        {
            // When absent, this is treated as true, so exclusive mode is the default.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets execution of program or batch file after installation
        /// </summary>
        public string PostInstallTask
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether hide the <see cref="ViewModels.ApplicationFacade" /> in UI and do not publish it during the publishing process
        /// </summary>
        public bool? Hidden
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether a certain application contains more than one executable
        /// </summary>
        public bool IsMultiExeApp
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets paths of Folders that do not get extracted into the install data directory but direct to a specified location
        /// </summary>
        [XmlElement("DataPath")]
        public DataPath[] AdditionalFolders
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets registry values of the application
        /// </summary>
        [XmlElement("RegistryValue")]
        public VRegistryValue[] RegistryValues
        {
            get;
            set;
        }
    }
}
