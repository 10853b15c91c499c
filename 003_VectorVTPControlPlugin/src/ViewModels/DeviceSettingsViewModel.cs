using System;
using System.Security;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using Vector.VTP.ControlPlugin.Services;
using Vector.VTP.ControlPlugin.Properties;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /// <summary>
    /// viewModel for the device settings tab
    /// </summary>
    public class DeviceSettingsViewModel : ViewModelBase, IDeviceStateListener
    {
        /// <summary>
        /// Resolves the platform manager and device state services from the service locator, so a
        /// container must have both registered before this view model is built.
        /// </summary>
        public DeviceSettingsViewModel()
        {
            // In the designer no device state arrives, so the texts are filled with defaults to
            // keep the ERT labels from showing empty.
            if (IsInDesignModeStatic)
            {
                // show default ert texts in design mode
                ErtStatusText = Resources.ErtStatusDefault;
                ErtActionText = Resources.ErtActionActivate;
            }

            // Kept in a field because the access mask setter, the password query and the lock and
            // unlock calls all go through the same service.
            mPlatformManagerService = ServiceLocator.Current.GetInstance<IPlatformManagerService>();

            // setup commands
            ToggleErtCommand = new RelayCommand(ToggleErt);
            SyncDateAndTimeCommand = new RelayCommand(SyncDateAndTime);
            SyncShutdownDelayCommand = new RelayCommand(SyncShutdownDelay);
            ChangeAdminPwCommand = new RelayCommand(ChangeAdminPw);
            UnlockAdminAccessCommand = new RelayCommand<SecureString>(UnlockAdminAccess);
            // ApplyHorm can only run while the desired HORM state differs from the device state;
            // see CanApplyHorm.
            ApplyHormCommand = new RelayCommand(ApplyHorm, CanApplyHorm);

            // register the view to get changes to the device state
            IDeviceStateService service = ServiceLocator.Current.GetInstance<IDeviceStateService>();
            // Registering subscribes this instance to device state changes, which drive the admin
            // lock state and the WiFi and mobile flags.
            service.RegisterView(this);
        }

        private string mRemoteDate;
        public string RemoteDate
        {
            get { return mRemoteDate; }
            set
            {
                mRemoteDate = value;
                RaisePropertyChanged("RemoteDate");
            }
        }

        private string mRemoteTime;
        public string RemoteTime
        {
            get { return mRemoteTime; }
            set
            {
                mRemoteTime = value;
                RaisePropertyChanged("RemoteTime");
            }
        }

        private string mRemoteTimeZone;
        public string RemoteTimeZone
        {
            get { return mRemoteTimeZone; }
            set
            {
                mRemoteTimeZone = value;
                RaisePropertyChanged("RemoteTimeZone");
            }
        }

        private string mRemoteAutoClockChange;
        public string RemoteAutoClockChange
        {
            get { return mRemoteAutoClockChange; }
            set
            {
                mRemoteAutoClockChange = value;
                RaisePropertyChanged("RemoteAutoClockChange");
            }
        }

        /// <summary>
        /// handle to the control managing the ert
        /// </summary>
        public event EventHandler ToggleErtHandler;

        /// <summary>
        /// trigger the ert toggle handler
        /// </summary>
        private void ToggleErt()
        {
            // The event is raised with a null sender, so handlers must not rely on the sender to
            // find this view model.
            ToggleErtHandler?.Invoke(null, new EventArgs());
        }

        /// <summary>
        /// handle to the control synchronizing the shutdown delay
        /// </summary>
        public event EventHandler SyncShutdownDelayHandler;

        /// <summary>
        /// trigger the shutdown delay sync handler
        /// </summary>
        private void SyncShutdownDelay()
        {
            SyncShutdownDelayHandler?.Invoke(null, new EventArgs());
        }

        /// <summary>
        /// handle to the control synchronizing date and time
        /// </summary>
        public event EventHandler SyncDateAndTimeHandler;

        /// <summary>
        /// trigger the date and time sync handler
        /// </summary>
        private void SyncDateAndTime()
        {
            SyncDateAndTimeHandler?.Invoke(null, new EventArgs());
        }

        /// <summary>
        /// text to show as status
        /// </summary>
        private string mErtStatusText;
        public string ErtStatusText
        {
            get { return mErtStatusText; }
            set
            {
                mErtStatusText = value;
                RaisePropertyChanged("ErtStatusText");
            }
        }

        /// <summary>
        /// text to show as action
        /// </summary>
        private string mErtActionText;
        public string ErtActionText
        {
            get { return mErtActionText; }
            set
            {
                mErtActionText = value;
                RaisePropertyChanged("ErtActionText");
            }
        }

        /// <summary>
        /// flag indicating if the device supports the ert mechanism
        /// </summary>
        private bool mErtSupported;
        public bool ErtSupported
        {
            get { return mErtSupported; }
            set
            {
                mErtSupported = value;
                RaisePropertyChanged("ErtSupported");
            }
        }

        /// <summary>
        /// flag indicating if the ert mechanism is activated
        /// </summary>
        private bool mErtEnabled;
        public bool ErtEnabled {
            get { return mErtEnabled; }
            set
            {
                // Setting this property always rewrites both ERT texts, even when the value is
                // unchanged, so the labels always match the flag.
                mErtEnabled = value;
                // set the text for status and action w.r.t the ert state
                if (mErtEnabled)
                {
                    ErtStatusText = Resources.ErtStatusActive;
                    ErtActionText = Resources.ErtActionDeactivate;
                }
                else
                {
                    ErtStatusText = Resources.ErtStatusInactive;
                    ErtActionText = Resources.ErtActionActivate;
                }
                RaisePropertyChanged("ErtEnabled");
            }
        }

        /// <summary>
        /// device power down delay time to use on the next switch off
        /// </summary>
        private uint mDevicePowerDownDelayTime;
        public uint DevicePowerDownDelayTime
        {
            get { return mDevicePowerDownDelayTime; }
            set
            {
                mDevicePowerDownDelayTime = value;
                RaisePropertyChanged("DevicePowerDownDelayTime");
                // ShutdownDelayUpToDate is computed from both delay values, so a change to either
                // one must raise it as well.
                RaisePropertyChanged("ShutdownDelayUpToDate");
            }
        }

        /// <summary>
        /// desired power down delay time to use on the next switch off
        /// </summary>
        private uint mPowerDownDelayTime;
        public uint PowerDownDelayTime
        {
            get { return mPowerDownDelayTime; }
            set
            {
                mPowerDownDelayTime = value;
                RaisePropertyChanged("PowerDownDelayTime");
                // Raised here too, because a change to either side can flip the comparison.
                RaisePropertyChanged("ShutdownDelayUpToDate");
            }
        }

        /// <summary>
        /// flag indicating if the shutdown delay is the same as the one currently set in the device
        /// </summary>
        public bool ShutdownDelayUpToDate
        {
            // This is true only when the desired delay equals the device delay exactly; with
            // nothing set, both are zero and it reads true.
            get { return PowerDownDelayTime == DevicePowerDownDelayTime; }
        }

        /// <summary>
        /// flag indicating if the device supports the power down delay
        /// </summary>
        private bool mPowerDownSupported;
        public bool PowerDownSupported
        {
            get { return mPowerDownSupported; }
            set
            {
                mPowerDownSupported = value;
                RaisePropertyChanged("PowerDownSupported");
            }
        }

        /// <summary>
        /// flag indicating if the device has administrative pw set 
        /// </summary>
        private bool mAdminPasswordIsSet;

        /// <summary>
        /// flag indicating if the device has admin level access unlocked 
        /// </summary>
        private bool mAdminAccessUnlocked;
        public bool AdminAccessUnlocked {
            get { return mAdminAccessUnlocked; }
            private set
            {
                mAdminAccessUnlocked = value;
                RaisePropertyChanged("AdminAccessUnlocked");
                // AdminAccessLocked is derived from the same field, so it must be raised whenever
                // the unlock state changes.
                RaisePropertyChanged("AdminAccessLocked");
            }
        }

        public bool AdminAccessLocked
        {
            get { return !mAdminAccessUnlocked; }
        }

        /// <summary>
        /// flag indicating if the device supports admin settings
        /// </summary>
        private bool mAdminSettingsSupported;
        public bool AdminSettingsSupported
        {
            get { return mAdminSettingsSupported; }
            set
            {
                mAdminSettingsSupported = value;
                RaisePropertyChanged("AdminSettingsSupported");
            }
        }

        /// <summary>
        /// flag indicating that wifi access is enabled or disabled 
        /// </summary>
        private bool mWiFiEnabled;
        public bool WiFiEnabled
        {
            get { return mWiFiEnabled;}
            set
            {
                // Returning early on an unchanged value avoids sending the same access mask to the
                // device again.
                if (mWiFiEnabled == value) return;

                mWiFiEnabled = value;
                // The mask is sent before the change notification, and it always carries the
                // current value of both flags.
                SetAccessMask();
                RaisePropertyChanged("WiFiEnabled");
            }
        }

        /// <summary>
        /// flag indicating that mobile access is enabled or disabled 
        /// </summary>
        private bool mMobileEnabled;
        public bool MobileEnabled
        {
            get { return mMobileEnabled; }
            set
            {
                if (mMobileEnabled == value) return;

                mMobileEnabled = value;
                SetAccessMask();
                RaisePropertyChanged("MobileEnabled");
            }
        }

        /// <summary>
        /// service handling all platform manager related things
        /// </summary>
        private readonly IPlatformManagerService mPlatformManagerService;

        private void ChangeAdminPw()
        {
            AdminChangePasswordViewModel viewModel = new AdminChangePasswordViewModel();
            OpenEditWindow(viewModel);
        }

        private const uint cDeviceSettingsViewHelpId = 1008;

        public uint HelpId { get { return cDeviceSettingsViewHelpId; } }

        /// <summary>
        /// System configuration is disabled while HORM is active on the device, so
        /// DeviceHormEnabled raises this property.
        /// </summary>
        public bool SystemConfigurationEnabled { get { return !mDeviceHormEnabled; } }

        public int ButtonWidth
        {
            get { return ControlResizeForLocaleService.Instance.ButtonWidth; }
        }

        /// <summary>
        /// opens the admin password change window
        /// </summary>
        /// <param name="viewModel"></param>
        private void OpenEditWindow(AdminChangePasswordViewModel viewModel)
        {
            // create a random identification for the service
            string identification = Guid.NewGuid().ToString();
            // get the service
            IAdminPasswordChangeWindowService dialog = ServiceLocator.Current.GetInstance<IAdminPasswordChangeWindowService>(identification);
            // show the dialog
            dialog.ShowDialog(viewModel);
        }

        /// <summary>
        /// method to query whether the admin password is available and set
        /// </summary>
        public void RefreshAdminPasswordAvailabilityAsync()
        {
            // The callback only ever sets the flag to true; a failed query or a "not set" reply
            // leaves the previous value in place.
            mPlatformManagerService.IsAdminPasswordSet((status, set) =>
            {
                if ((status == (int)VResults.OK) && set)
                {
                    mAdminPasswordIsSet = true;
                }
            });
        }

        /// <summary>
        /// set the access mask reflecting the selection of the WiFi and Mobile
        /// </summary>
        private void SetAccessMask()
        {
            // Both flags are always written, so a single toggle sends the complete access state to
            // the device.
            VTPModule.AccessMask accessMask = new VTPModule.AccessMask();
            accessMask.Mobile = MobileEnabled;
            accessMask.WiFi = WiFiEnabled;
            // No completion callback is passed, so a failure to apply the mask is not reported
            // here.
            mPlatformManagerService.SetAccessMask(accessMask, null);
        }

        /// <summary>
        /// trigger unlocking admin access with the password provided in a secure string 
        /// </summary>
        /// <param name="password">the password secure string</param>
        private void UnlockAdminAccess(SecureString password)
        {
            // Without a known admin password, the command does not unlock anything; instead it
            // asks the user to set a password first.
            if (mAdminPasswordIsSet)
            {
                // unlock if the device is locked, vice versa we lock access
                if (!AdminAccessUnlocked)
                {
                    // unlock access
                    mPlatformManagerService.UnlockAdminAccess(password, 
                        (status) => {
                            // validate if password was accepted
                            if (status == (int)VResults.OK)
                            {
                                // After a successful unlock, the password state is queried again;
                                // the unlock state itself is expected from a later device state
                                // update.
                                RefreshAdminPasswordAvailabilityAsync();
                            }
                            else
                            {
                                // prompt about the wrong pw
                                ServiceLocator.Current.GetInstance<IWindowService>().ShowMessage(
                                    Resources.MessageBoxWrongPasswordTitle,
                                    Resources.MessageBoxWrongPasswordContent,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Exclamation);
                            }
                        });
                }
                else
                {
                    // locking admin access doesn't need a password
                    mPlatformManagerService.LockAdminAccess(null);
                }
            }
            else
            {
                // prompt about the requirement of setting an admin password
                ServiceLocator.Current.GetInstance<IWindowService>().ShowMessage(
                    Resources.MessageBoxSetPasswordFailureTitle,
                    Resources.MessageBoxSetPasswordFailureContent,
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                // change the pw
                ChangePassword();
            }
        }

        /// <summary>
        /// raising a change admin password dialog
        /// </summary>
        private void ChangePassword()
        {
            // create a random identification for the service
            string identification = Guid.NewGuid().ToString();
            // get the service
            IAdminPasswordChangeWindowService dialog = ServiceLocator.Current.GetInstance<IAdminPasswordChangeWindowService>(identification);
            // create the viewmodel
            AdminChangePasswordViewModel viewModel = new AdminChangePasswordViewModel();
            // show the dialog, if dialog is closed via ok and actually tries to change the password it returns 
            // true which enables the ui to adjust something within this viewmodel
            bool? result = dialog.ShowDialog(viewModel);
            // A null dialog result counts as cancelled, so the password flag is left unchanged.
            if (result ?? false)
            {
                mAdminPasswordIsSet = true;
            }
            // Each dialog is resolved under a fresh GUID key, so that instance is unregistered
            // again to keep registrations from piling up in the container.
            SimpleIoc.Default.Unregister<IAdminPasswordChangeWindowService>(identification);
        }

        /// <summary>
        /// When the device is locked, the WiFi and mobile flags are cleared in the UI only. They
        /// are written straight to the fields so SetAccessMask is not called.
        /// </summary>
        public void DeviceStateChanged(DeviceState deviceState)
        {
            // update admin password availability
            RefreshAdminPasswordAvailabilityAsync();
            // update lock status
            AdminAccessUnlocked = deviceState.AdminAccessUnlocked;
            if (deviceState.AdminAccessUnlocked)
            {
                // update access mask
                if (deviceState.AccessMask != null)
                {
                    // Writing the backing fields directly avoids sending the device's own mask
                    // back to it.
                    this.mWiFiEnabled = deviceState.AccessMask.WiFi;
                    this.mMobileEnabled = deviceState.AccessMask.Mobile;
                    RaisePropertyChanged("WiFiEnabled");
                    RaisePropertyChanged("MobileEnabled");
                }
            }
            else
            {
                // reset shown values
                this.mWiFiEnabled = false;
                this.mMobileEnabled = false;
                RaisePropertyChanged("WiFiEnabled");
                RaisePropertyChanged("MobileEnabled");
            }
        }
        
        private bool mDeviceHormSupported;
        public bool DeviceHormSupported
        {
            get
            {
                return mDeviceHormSupported;
            }
            set {
                // This setter writes through HormSupported, which raises "HormSupported"; no
                // notification is ever raised for "DeviceHormSupported".
                HormSupported = value;
            }
        }

        private bool mDeviceHormEnabled;
        public bool DeviceHormEnabled
        {
            get
            {
                return mDeviceHormEnabled;
            }
            set
            {
                mDeviceHormEnabled = value;
                // Copying the device state into the desired state resets any pending user choice,
                // so CanApplyHorm becomes false.
                HormEnabled = value;
                RaisePropertyChanged("SystemConfigurationEnabled");
            }
        }

        private bool mHormEnabled;

        public bool HormSupported
        {
            get { return mDeviceHormSupported; }
            set {
                mDeviceHormSupported = value;
                RaisePropertyChanged("HormSupported");
            }
        }

        public bool HormEnabled
        {
            get { return mHormEnabled; }
            set {
                mHormEnabled = value;
                RaisePropertyChanged("HormEnabled");
            }
        }

        public bool HormNotEnabled
        {
            get { return !HormEnabled; }
            // This is the inverse view of HormEnabled, used so two options can bind to a single
            // flag.
            set { HormEnabled = !value; }
        }

        private void ApplyHorm()
        {
            // Applying only raises a "HormSettings" notification; whoever listens for that name
            // performs the actual change.
            RaisePropertyChanged("HormSettings");
        }

        private bool CanApplyHorm()
        {
            // True only when the user's choice differs from what the device reports.
            return mDeviceHormEnabled != mHormEnabled;
        }

        /// <summary>
        /// command to toggle the ert actively
        /// </summary>
        public RelayCommand ToggleErtCommand { get; }

        /// <summary>
        /// command to load the current remote device delay time
        /// </summary>
        public RelayCommand SyncShutdownDelayCommand { get; }

        /// <summary>
        /// command to load the current remote device date and time
        /// </summary>
        public RelayCommand SyncDateAndTimeCommand { get; }

        /// <summary>
        /// command to change the admin access password
        /// </summary>
        public RelayCommand ChangeAdminPwCommand { get; }

        /// <summary>
        /// command to unlock or lock admin access
        /// </summary>
        public RelayCommand<SecureString> UnlockAdminAccessCommand { get; }

        /// <summary>
        /// command to apply the HORM
        /// </summary>
        public RelayCommand ApplyHormCommand { get; }
    }
}
