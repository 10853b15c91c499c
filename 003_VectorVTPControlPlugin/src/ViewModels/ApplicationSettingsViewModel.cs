using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /// <summary>
    /// View model of the applications tab. It lists the applications installed on the device and
    /// hands the user's requests (add, remove, enable or disable, start or stop, switch the
    /// executable) to the plugin through its events; the events of a single application have that
    /// application's <see cref="ApplicationFacade"/> as sender.
    /// </summary>
    public class ApplicationSettingsViewModel : ViewModelBase
    {
        #region fields

        private const uint cApplicationViewHelpId = 1003;

        private List<ApplicationFacade> mApplications = new List<ApplicationFacade>();
        private ApplicationFacade mSelectedApplication;
        private bool mSynchronizing;
        private bool mShowDownloadProgress;
        private ushort mProgress;

        #endregion

        #region constructors

        public ApplicationSettingsViewModel()
        {
            AddApplicationCommand = new RelayCommand(() => AddApplicationHandler?.Invoke(this, EventArgs.Empty), () => !ShowDownloadProgress);
            RemoveApplicationCommand = new RelayCommand(() => RemoveApplication(SelectedApplication), () => SelectedApplication != null && SelectedApplication.Removable && !ShowDownloadProgress);
            EnableOrDisableApplicationCommand = new RelayCommand(() => EnableOrDisableApplication(SelectedApplication), () => SelectedApplication != null && !ShowDownloadProgress);
            StartOrStopApplicationCommand = new RelayCommand(() => StartOrStopApplication(SelectedApplication), () => SelectedApplication != null && SelectedApplication.Enabled && !ShowDownloadProgress);
        }

        #endregion

        #region events

        /// <summary>
        /// Raised when the user wants to install an application package.
        /// </summary>
        public event EventHandler AddApplicationHandler;

        public event EventHandler RemoveApplicationHandler;

        public event EventHandler EnableOrDisableApplicationHandler;

        public event EventHandler StartOrStopApplicationHandler;

        public event EventHandler SelectedExecutableChangedHandler;

        #endregion

        #region properties

        public uint HelpId { get { return cApplicationViewHelpId; } }

        public int ButtonWidth
        {
            get { return ControlResizeForLocaleService.Instance.ButtonWidth; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the list is being read from the device.
        /// </summary>
        public bool Synchronizing
        {
            get { return mSynchronizing; }
            set
            {
                mSynchronizing = value;
                RaisePropertyChanged("Synchronizing");
            }
        }

        /// <summary>
        /// Gets or sets the installed applications. A new list keeps the selection of the
        /// application with the same id.
        /// </summary>
        public List<ApplicationFacade> Applications
        {
            get { return mApplications; }
            set
            {
                var selectedId = mSelectedApplication?.Id;
                mApplications = value ?? new List<ApplicationFacade>();
                RaisePropertyChanged("Applications");
                SelectedApplication = selectedId == null ? null : mApplications.FirstOrDefault(a => a.Id == selectedId);
            }
        }

        public ApplicationFacade SelectedApplication
        {
            get { return mSelectedApplication; }
            set
            {
                mSelectedApplication = value;
                RaisePropertyChanged("SelectedApplication");
                RaiseCommandsCanExecuteChanged();
            }
        }

        /// <summary>
        /// Gets or sets the progress in percent of the running installation or removal.
        /// </summary>
        public ushort Progress
        {
            get { return mProgress; }
            set
            {
                mProgress = value;
                RaisePropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether an installation or removal is running; no other
        /// change can be requested meanwhile.
        /// </summary>
        public bool ShowDownloadProgress
        {
            get { return mShowDownloadProgress; }
            set
            {
                mShowDownloadProgress = value;
                if (!value)
                {
                    Progress = 0;
                }
                RaisePropertyChanged("ShowDownloadProgress");
                RaiseCommandsCanExecuteChanged();
            }
        }

        public RelayCommand AddApplicationCommand { get; private set; }

        public RelayCommand RemoveApplicationCommand { get; private set; }

        public RelayCommand EnableOrDisableApplicationCommand { get; private set; }

        public RelayCommand StartOrStopApplicationCommand { get; private set; }

        #endregion

        #region methods

        /// <summary>
        /// Requests the removal of the application from the device.
        /// </summary>
        public void RemoveApplication(ApplicationFacade application)
        {
            if (application != null) { RemoveApplicationHandler?.Invoke(application, EventArgs.Empty); }
        }

        /// <summary>
        /// Requests to disable an enabled application or to enable a disabled one.
        /// </summary>
        public void EnableOrDisableApplication(ApplicationFacade application)
        {
            if (application != null) { EnableOrDisableApplicationHandler?.Invoke(application, EventArgs.Empty); }
        }

        /// <summary>
        /// Requests to stop a running application or to start its selected executable.
        /// </summary>
        public void StartOrStopApplication(ApplicationFacade application)
        {
            if (application != null) { StartOrStopApplicationHandler?.Invoke(application, EventArgs.Empty); }
        }

        /// <summary>
        /// Called by an application whose executable the user has switched.
        /// </summary>
        internal void SelectedExecutableChanged(ApplicationFacade application)
        {
            SelectedExecutableChangedHandler?.Invoke(application, EventArgs.Empty);
        }

        private void RaiseCommandsCanExecuteChanged()
        {
            AddApplicationCommand.RaiseCanExecuteChanged();
            RemoveApplicationCommand.RaiseCanExecuteChanged();
            EnableOrDisableApplicationCommand.RaiseCanExecuteChanged();
            StartOrStopApplicationCommand.RaiseCanExecuteChanged();
        }

        #endregion
    }
}
