/*
 * Shows the device's Remote-Core settings for editing and writes them back through
 * IRemoteCoreManagerService. A private clone of the last settings read from the device is the
 * baseline. The displayed settings are rebuilt from PanelViewModel and UseRemoteCore on each
 * command query, and Apply and Revert are enabled only when they differ from that baseline. Reads
 * start when the view loads without a baseline, or through SynchronizeCommand. Device-state
 * callbacks enable the view, make it read-only in FastBoot mode, and drop the baseline on
 * disconnect. A counter of pending service calls blocks Apply and Revert while any call runs.
 */
namespace Vector.VTP.ControlPlugin.ViewModels
{
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Threading;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Vector.VTP.ControlPlugin.Services;
    using Vector.VTP.Core.UI;
    using Vector.VTP.Core.UI.ViewModels;
    using Vector.VTP.Core.VTPIDL;
    using Vector.VTP.Core.VTPIDL.ExtensionMethods;

    public class RemoteCoreSettingsViewModel : ViewModelBaseEx, IDeviceStateListener
    {
        /// <summary>
        /// Baseline for Apply and Revert: a private clone of the last settings read successfully,
        /// or null before the first read and after the connection is lost.
        /// </summary>
        private VTPModule.RemoteCoreSettings mSettingsOnDevice;
        private bool mEnabled;
        /// <summary>
        /// Set by LoadedCommand and cleared by UnloadedCommand; reads are started only while it is
        /// true.
        /// </summary>
        private bool mLoaded;
        private readonly IRemoteCoreManagerService mService;
        private bool mIsReadOnly;
        private bool mUseRemoteCore;
        /// <summary>
        /// Number of service calls in flight; the nested write and read in Apply can raise it to 2.
        /// </summary>
        private int mAsyncOperationsCount;

        private const uint cHelpId = 1007;

        /// <summary>
        /// Bit values of RemoteCoreSettings.Flags. Only the remote-core bit is held by
        /// UseRemoteCore; the other three map to panel options. Example: server credentials and
        /// proxy on with Remote-Core enabled gives 2 | 4 | 1 = 7.
        /// </summary>
        private const uint cFlagUseRemoteCore = 1;
        private const uint cFlagUseServerCredentials = 2;
        private const uint cFlagUseProxy = 4;
        private const uint cFlagUseProxyCredentials = 8;

        public RemoteCoreSettingsPanelViewModel PanelViewModel { get; private set; }

        public bool Enabled
        {
            get { return mEnabled; }
            set { this.SetStructProperty(ref mEnabled, value); }
        }

        public bool IsReadOnly
        {
            get { return mIsReadOnly; }
            set { this.SetStructProperty(ref mIsReadOnly, value); }
        }

        public uint HelpId
        {
            get { return cHelpId; }
        }

        public bool IsEnabledAndNotReadOnly
        {
            get { return Enabled && !IsReadOnly; }
        }

        public bool UseRemoteCore
        {
            get { return mUseRemoteCore; }
            // Also enables or disables the whole panel, so its fields follow this switch.
            set
            {
                this.SetStructProperty(ref mUseRemoteCore, value);
                this.PanelViewModel.Enabled = value;
            }
        }

        public RelayCommand LoadedCommand { get; private set; }
        public RelayCommand UnloadedCommand { get; private set; }
        public RelayCommand ApplySettingsCommand { get; private set; }
        public RelayCommand RevertSettingsCommand { get; private set; }
        public RelayCommand SynchronizeCommand { get; private set; }

        /// <summary>
        /// True while any call started through BeforeAsyncOperation has not yet reached
        /// AfterAsyncOperation.
        /// </summary>
        private bool IsBusy
        {
            get { return mAsyncOperationsCount > 0; }
        }

        /// <summary>
        /// Each call must be paired with AfterAsyncOperation; the requery request makes WPF
        /// re-evaluate CanExecute so Apply and Revert grey out or come back.
        /// </summary>
        private void BeforeAsyncOperation()
        {
            ++mAsyncOperationsCount;
            CommandManager.InvalidateRequerySuggested();
        }

        private void AfterAsyncOperation()
        {
            --mAsyncOperationsCount;
            CommandManager.InvalidateRequerySuggested();
        }

        public RemoteCoreSettingsViewModel(IRemoteCoreManagerService service)
        {
            // No baseline yet, so Apply stays disabled until the first successful read.
            this.mSettingsOnDevice = null;

            this.PanelViewModel = new RemoteCoreSettingsPanelViewModel();
            // The session identifier is shown but cannot be edited here.
            this.PanelViewModel.IsSessionIdentifierReadOnly = true;

            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            this.mService = service;

            this.mEnabled = true;

            this.LoadedCommand = new RelayCommand(this.Loaded);
            this.UnloadedCommand = new RelayCommand(this.Unloaded);

            this.ApplySettingsCommand = new RelayCommand(this.ApplyDisplayedSettings, this.CanApplyDisplayedSettings);
            this.RevertSettingsCommand = new RelayCommand(this.RevertDisplayedSettings, this.CanRevertDisplayedSettings);
            // The command ignores TryStartSynchronize's result, so a click while a synchronization
            // is still running does nothing.
            this.SynchronizeCommand = new RelayCommand(() => this.TryStartSynchronize(), this.CanSynchronize);

            // DeviceStateService.RegisterView calls DeviceStateChanged straight away with the
            // current state, so this must come after PanelViewModel and mService are set.
            CommonServiceLocator.ServiceLocator.Current.GetInstance<IDeviceStateService>().RegisterView(this);
        }

        /// <summary>
        /// Apply needs a baseline, no running call, valid panel values and at least one editable
        /// field that differs. This Equals resolves to the private overload below, so
        /// RpcTimeoutMilliseconds is not compared.
        /// </summary>
        private bool CanApplySettings(VTPModule.RemoteCoreSettings currentSettings)
        {
            return
                currentSettings != null &&
                this.mSettingsOnDevice != null &&
                !this.IsBusy &&
                this.PanelViewModel.ValuesValid &&
                !Equals(currentSettings, this.mSettingsOnDevice);
        }

        /// <summary>
        /// Unlike Apply, no baseline is required: with none, the displayed settings (never null)
        /// differ from null, so Revert is enabled and resets the panel to an empty settings object.
        /// </summary>
        private bool CanRevertSettings(VTPModule.RemoteCoreSettings currentSettings)
        {
            return
                !this.IsBusy &&
                !Equals(this.mSettingsOnDevice, currentSettings);
        }

        private bool CanApplyDisplayedSettings()
        {
            return this.CanApplySettings(this.GetDisplayedSettings());
        }

        /// <summary>
        /// Guards mSynchronizationTask between CanSynchronize, queried by WPF, and
        /// TryStartSynchronize.
        /// </summary>
        private readonly object mSynchronizationLock = new object();
        private Task mSynchronizationTask;

        /// <summary>
        /// Determines whether a settings synchronization can be started.
        /// </summary>
        public bool CanSynchronize()
        {
            lock(this.mSynchronizationLock)
            {
                return this.mSynchronizationTask == null || this.mSynchronizationTask.IsCompleted;
            }
        }

        private void ApplyDisplayedSettings()
        {
            VTPModule.RemoteCoreSettings settings = this.GetDisplayedSettings();

            if (this.CanApplySettings(settings))
            {
                // The edited values are written into a copy of the stored device object, so a
                // failed set call leaves the baseline as it was and Revert can restore it.
                VTPModule.RemoteCoreSettings settingsToWrite = Clone(this.mSettingsOnDevice);
                CopyEditableProperties(settings, settingsToWrite);

                // Counted over the whole write-then-read sequence: the count is 1 during the set
                // call, 2 while the follow-up read runs, and back to 0 once both continuations
                // have run.
                this.BeforeAsyncOperation();

                this.mService.SetRemoteCoreSettings(settingsToWrite).ContinueWith(
                    task =>
                    {
                        // A faulted or cancelled task, or a status other than OK, ends the
                        // operation without reading back, so the baseline and panel keep their
                        // values.
                        if (task.Status == TaskStatus.RanToCompletion && task.Result.Status == (int)VResults.OK)
                        {
                            // Reads the settings back so the baseline matches what the device
                            // stored, not what was sent.
                            this.RefreshSettingsAsync().ContinueWith(
                                (task2) =>
                                {
                                    this.AfterAsyncOperation();
                                });
                        }
                        else
                        {
                            this.AfterAsyncOperation();
                        }
                    });
            }
        }

        /// <summary>
        /// The clone is both the new baseline and the source for the panel, so later changes to the
        /// service's result object cannot alter the baseline.
        /// </summary>
        private void RefreshSettings(VTPModule.RemoteCoreSettings settings)
        {
            settings = Clone(settings);
            this.mSettingsOnDevice = settings;

            this.SetDisplayedSettings(settings);
        }

        /// <summary>
        /// Resolves to true when the read returned OK. The panel update is only posted to the UI
        /// thread, so it may not have run yet when the task completes.
        /// </summary>
        private Task<bool> RefreshSettingsAsync()
        {
            this.BeforeAsyncOperation();

            return this.mService.GetRemoteCoreSettings().ContinueWith(
                task =>
                {
                    bool success = false;

                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        StatusResult<VTPModule.RemoteCoreSettings> outcome = task.Result;
                        
                        if (outcome.Status == (int)VResults.OK)
                        {
                            // Going through the dispatcher keeps baseline and panel changes on the
                            // UI thread, since this continuation may run elsewhere.
                            DispatcherHelper.CheckBeginInvokeOnUI(() => { this.RefreshSettings(outcome.Result); });
                            success = true;
                        }
                    }

                    // Reached on every path, including a faulted read or a non-OK status, so the
                    // count taken above is always released.
                    this.AfterAsyncOperation();

                    return success;
                });
        }

        /// <summary>
        /// Triggers settings synchronization
        /// </summary>
        private bool TryStartSynchronize()
        {
            // CanSynchronize takes the same lock again; Monitor locks are re-entrant, so this does
            // not deadlock, and the check and the assignment happen as one step.
            lock (this.mSynchronizationLock)
            {
                if (!CanSynchronize())
                {
                    return false;
                }

                // Only this task is tracked; reads started by Loaded, device-state changes or
                // Apply do not block a synchronization.
                this.mSynchronizationTask = this.RefreshSettingsAsync();
            }

            return true;
        }

        private bool CanRevertDisplayedSettings()
        {
            return this.CanRevertSettings(this.GetDisplayedSettings());
        }

        private void RevertDisplayedSettings()
        {
            if (this.CanRevertDisplayedSettings())
            {
                // Copies the baseline into the panel; with a null baseline the panel shows an
                // empty settings object.
                this.SetDisplayedSettings(this.mSettingsOnDevice);
            }
        }

        private void Loaded()
        {
            this.mLoaded = true;
            // Reads only if no baseline exists, so showing the view again after Unloaded keeps the
            // earlier values.
            this.TryRefreshSettings();
        }

        private void Unloaded()
        {
            // The baseline is kept; reads simply are not started until the view loads again.
            this.mLoaded = false;
        }

        public void TriggerValidation()
        {
            this.RaisePropertyChanged("");
            this.PanelViewModel.TriggerValidation();
        }

        #region Conversions between view model and settings class

        /// <summary>
        /// Built fresh on each call, including every CanExecute query. RpcTimeoutMilliseconds stays
        /// at its default, and the remote-core bit is added here because MakeFlags does not set it.
        /// </summary>
        private VTPModule.RemoteCoreSettings GetDisplayedSettings()
        {
            VTPModule.RemoteCoreSettings settings = new VTPModule.RemoteCoreSettings();
            CopyProperties(this.PanelViewModel, settings);

            if (this.UseRemoteCore)
            {
                settings.Flags |= cFlagUseRemoteCore;
            }
           
            return settings;
        }

        /// <summary>
        /// With a null input every field is cleared and UseRemoteCore becomes false.
        /// </summary>
        private void SetDisplayedSettings(VTPModule.RemoteCoreSettings settings)
        {
            if (settings == null)
            {
                settings = new VTPModule.RemoteCoreSettings();
            }

            CopyProperties(settings, this.PanelViewModel);
            this.UseRemoteCore = settings.Flags.Check(cFlagUseRemoteCore);
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// Copies through CopyAllProperties so the read-only timeout is kept; null stays null.
        /// </summary>
        private static VTPModule.RemoteCoreSettings Clone(VTPModule.RemoteCoreSettings settings)
        {
            if (settings == null)
            {
                return null;
            }

            VTPModule.RemoteCoreSettings clone = new VTPModule.RemoteCoreSettings();
            CopyAllProperties(settings, clone);

            return clone;
        }

        /// <summary>
        /// Copies the editable properties.
        /// </summary>
        /// <param name="from">Source.</param>
        /// <param name="to">Destination.</param>
        private static void CopyEditableProperties(VTPModule.RemoteCoreSettings from, VTPModule.RemoteCoreSettings to)
        {
            to.SessionIdentifier = from.SessionIdentifier;
            to.SessionPassword = from.SessionPassword;
            to.ServerAddress = from.ServerAddress;
            to.ServerUserName = from.ServerUserName;
            to.ServerPassword = from.ServerPassword;
            to.ProxyAddress = from.ProxyAddress;
            to.ProxyUserName = from.ProxyUserName;
            to.ProxyPassword = from.ProxyPassword;
            to.Flags = from.Flags;
        }

       
        /// <summary>
        /// Copies all properties including the read-only properties.
        /// </summary>
        /// <param name="from">Source.</param>
        /// <param name="to">Destination.</param>
        private static void CopyAllProperties(VTPModule.RemoteCoreSettings from, VTPModule.RemoteCoreSettings to)
        {
            CopyEditableProperties(from, to);
            // Not editable; kept so that a write, which starts from a clone of the baseline, sends
            // back the device's own value.
            to.RpcTimeoutMilliseconds = from.RpcTimeoutMilliseconds;
        }

        /// <summary>
        /// Compares all properties that were copied by CopyEditableProperties.
        /// </summary>
        /// <param name="left">Left argument.</param>
        /// <param name="right">Right argument.</param>
        private static bool Equals(VTPModule.RemoteCoreSettings left, VTPModule.RemoteCoreSettings right)
        {
            // Two nulls count as equal; one null never equals a non-null value.
            if (left == null || right == null)
            {
                return left == null && right == null;
            }

            return
                left.SessionIdentifier == right.SessionIdentifier &&
                left.SessionPassword == right.SessionPassword &&
                left.ServerAddress == right.ServerAddress &&
                left.ServerUserName == right.ServerUserName &&
                left.ServerPassword == right.ServerPassword &&
                left.ProxyAddress == right.ProxyAddress &&
                left.ProxyUserName == right.ProxyUserName &&
                left.ProxyPassword == right.ProxyPassword &&
                left.Flags == right.Flags;
        }

        /// <summary>
        /// Flag bits become separate booleans; the remote-core bit is read by SetDisplayedSettings
        /// instead.
        /// </summary>
        private static void CopyProperties(VTPModule.RemoteCoreSettings from, RemoteCoreSettingsPanelViewModel to)
        {
            to.SessionIdentifier = from.SessionIdentifier;
            to.SessionPasswordString = from.SessionPassword;
            to.ServerAddress = from.ServerAddress;
            to.ServerUserName = from.ServerUserName;
            to.ServerPasswordString = from.ServerPassword;

            CopyProxyAddress(from, to);

            to.ProxyUserName = from.ProxyUserName;
            to.ProxyPasswordString = from.ProxyPassword;

            to.UsesServerCredentials = from.Flags.Check(cFlagUseServerCredentials);
            to.UsesProxy = from.Flags.Check(cFlagUseProxy);
            to.UsesProxyCredentials = from.Flags.Check(cFlagUseProxyCredentials);
        }

        /// <summary>
        /// Splits the stored proxy URI into scheme plus host, and a separate port; an http URI with
        /// port 3128 yields scheme, "://" and host, and 3128. Without a port, Uri supplies the
        /// scheme's default, such as 80 for http.
        /// </summary>
        private static void CopyProxyAddress(VTPModule.RemoteCoreSettings from, RemoteCoreSettingsPanelViewModel to)
        {
            bool success = false;

            if (!string.IsNullOrEmpty(from.ProxyAddress))
            {
                try
                {
                    var uri = new Uri(from.ProxyAddress);
                    to.ProxyAddressWithoutPort = uri.Scheme + Uri.SchemeDelimiter + uri.Host;
                    to.ProxyPort = uri.Port;
                    success = true;
                }
                catch (UriFormatException)
                {
                    /* invalid IP adress -> set to default */
                }
            }

            // An empty value, or one that Uri rejects, clears the address and sets the port to 0.
            if (!success)
            {
                to.ProxyAddressWithoutPort = "";
                to.ProxyPort = 0;
            }
        }

        /// <summary>
        /// Nulls become empty strings, so a cleared field compares equal to an empty string in
        /// Equals and is sent as empty.
        /// </summary>
        private static void CopyProperties(RemoteCoreSettingsPanelViewModel from, VTPModule.RemoteCoreSettings to)
        {
            to.SessionIdentifier = ReplaceNullByEmptyString(from.SessionIdentifier);
            to.SessionPassword = ReplaceNullByEmptyString(from.SessionPasswordString);
            to.ServerAddress = ReplaceNullByEmptyString(from.ServerAddress);
            to.ServerUserName = ReplaceNullByEmptyString(from.ServerUserName);
            to.ServerPassword = ReplaceNullByEmptyString(from.ServerPasswordString);
            to.ProxyAddress = ReplaceNullByEmptyString(from.ProxyAddress);
            to.ProxyUserName = ReplaceNullByEmptyString(from.ProxyUserName);
            to.ProxyPassword = ReplaceNullByEmptyString(from.ProxyPasswordString);

            // Only the three panel options go here; GetDisplayedSettings adds the remote-core bit.
            to.Flags = MakeFlags(from.UsesServerCredentials, from.UsesProxy, from.UsesProxyCredentials);
        }

        private static string ReplaceNullByEmptyString(string input)
        {
            return input != null ? input : string.Empty;
        }

        /// <summary>
        /// Example: only useProxy and useProxyCredentials true gives 4 | 8 = 12.
        /// </summary>
        private static uint MakeFlags(
            bool useServerCredentials, bool useProxy, bool useProxyCredentials)
        {
            uint flags = 0;

            if (useServerCredentials)
            {
                flags |= cFlagUseServerCredentials;
            }

            if (useProxy)
            {
                flags |= cFlagUseProxy;
            }

            if (useProxyCredentials)
            {
                flags |= cFlagUseProxyCredentials;
            }

            return flags;
        }

        #endregion

        #region IDeviceStateListener implementation

        public void DeviceStateChanged(DeviceState deviceState)
        {
            if (deviceState.ConnectionEstablished)
            {
                this.Enabled = true;

                // IndeterminateState matches no case and leaves IsReadOnly as it was.
                switch (deviceState.DeviceMode)
                {
                    case DeviceMode.Configuration:
                        this.IsReadOnly = false;
                        break;
                    case DeviceMode.FastBoot:
                        this.IsReadOnly = true;
                        break;
                }
                // Does nothing unless the view is loaded and has no baseline, so repeated state
                // changes while connected do not trigger new reads.
                this.TryRefreshSettings();
            }
            else
            {
                // Dropping the baseline disables Apply and makes the next connection, or the next
                // Loaded, read the settings again.
                this.mSettingsOnDevice = null;
                this.Enabled = false;
            }
        }

        #endregion

        /// <summary>
        /// Refresh the settings from the device/service.
        /// </summary>
        private bool TryRefreshSettings()
        {
            // Returns true once a read has been started, not when it has finished or succeeded.
            if (!this.mLoaded || this.mSettingsOnDevice != null)
            {
                return false;
            }

            this.RefreshSettingsAsync();

            return true;
        }
    }

}
