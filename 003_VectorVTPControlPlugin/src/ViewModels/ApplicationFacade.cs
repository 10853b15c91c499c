using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.Properties;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /// <summary>
    /// One installed application as the applications tab shows it. It is built from the device's
    /// application list on every refresh; a change of the selected executable is handed to the
    /// owning view model.
    /// </summary>
    public class ApplicationFacade : ViewModelBase
    {
        private readonly ApplicationSettingsViewModel mOwner;
        private readonly List<VAppExecutableInformation> mExecutables;
        private string mSelectedExecutable;

        public ApplicationFacade(ApplicationSettingsViewModel owner, string id, string displayName, Version version, bool isActive, bool isRunning,
            bool isExclusive, bool isRemovable, bool hasPlugin, IEnumerable<VAppExecutableInformation> executables, string selectedExecutable)
        {
            mOwner = owner;
            Id = id;
            Name = displayName;
            Version = version;
            Enabled = isActive;
            Running = isRunning;
            Exclusive = isExclusive;
            Removable = isRemovable;
            HasPlugin = hasPlugin;
            mExecutables = executables != null ? executables.ToList() : new List<VAppExecutableInformation>();
            mSelectedExecutable = selectedExecutable;
        }

        /// <summary>
        /// Gets the unique name of the application on the device.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the readable name of the application.
        /// </summary>
        public string Name { get; private set; }

        public Version Version { get; private set; }

        /// <summary>
        /// Gets the version as shown; an unknown version (0.0.0.0) is shown as "n/a".
        /// </summary>
        public string VersionText
        {
            get { return Version == null || Version.Equals(new Version(0, 0, 0, 0)) ? Resources.ApplicationVersionUnknown : Version.ToString(); }
        }

        /// <summary>
        /// Gets a value indicating whether the application is activated on the device.
        /// </summary>
        public bool Enabled { get; private set; }

        /// <summary>
        /// Gets a value indicating whether an executable of the application runs.
        /// </summary>
        public bool Running { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the application runs only with no other application active.
        /// </summary>
        public bool Exclusive { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the application is installed on a partition it can be removed from.
        /// </summary>
        public bool Removable { get; private set; }

        public bool HasPlugin { get; private set; }

        /// <summary>
        /// Gets the status as shown: running, enabled or disabled.
        /// </summary>
        public string Status
        {
            get { return Running ? Resources.ApplicationStatusRunning : Enabled ? Resources.ApplicationStatusEnabled : Resources.ApplicationStatusDisabled; }
        }

        public string EnableOrDisableLabel
        {
            get { return Enabled ? Resources.ApplicationTabButtonDisable : Resources.ApplicationTabButtonEnable; }
        }

        public string StartOrStopLabel
        {
            get { return Running ? Resources.ApplicationTabButtonStop : Resources.ApplicationTabButtonStart; }
        }

        /// <summary>
        /// Gets the aliases of the application's executables.
        /// </summary>
        public IEnumerable<string> Executables
        {
            get { return mExecutables.Select(executable => executable.Alias); }
        }

        /// <summary>
        /// Gets or sets the alias of the executable that is started. Setting another one is handed
        /// to the owner, which makes it the executable started on activation.
        /// </summary>
        public string SelectedExecutable
        {
            get { return mSelectedExecutable; }
            set
            {
                if (mSelectedExecutable == value) { return; }

                mSelectedExecutable = value;
                RaisePropertyChanged("SelectedExecutable");
                RaisePropertyChanged("ExecPath");
                mOwner?.SelectedExecutableChanged(this);
            }
        }

        /// <summary>
        /// Gets the path of the selected executable.
        /// </summary>
        public string ExecPath
        {
            get { return mExecutables.FirstOrDefault(executable => executable.Alias == mSelectedExecutable)?.ExecPath; }
        }
    }
}
