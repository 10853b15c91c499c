namespace Vector.VTP.ControlPlugin.Services
{
    using System.Collections.Generic;
    using GalaSoft.MvvmLight.Messaging;
    using Vector.VTP.ControlPlugin.Messages;

    /// <summary>
    /// The last member stands for a mode that cannot be determined. Listeners may leave their
    /// mode-dependent state as it was in that case.
    /// </summary>
    public enum DeviceMode
    {
        /// <summary>
        /// Device is in configuration mode.
        /// </summary>
        Configuration,

        /// <summary>
        /// Device is in Fastboot mode.
        /// </summary>
        FastBoot,

        /// <summary>
        /// Device mode is unknown.
        /// </summary>
        IndeterminateState
    }

    /// <summary>
    /// Interface for a listener of the device state service.
    /// </summary>
    public interface IDeviceStateListener
    {
        /// <summary>
        /// Called when the connection or the device mode changes.
        /// </summary>
        void DeviceStateChanged(DeviceState deviceState);
    }

    /// <summary>
    /// Service providing information if the channel is established and if the Vendor plugin is available on device.
    /// If so if it's in fastboot or configuration mode.
    /// </summary>
    public interface IDeviceStateService
    {
        void RegisterView(IDeviceStateListener listener);
        void UnregisterView(IDeviceStateListener listener);
    }

    /// <summary>
    /// Collects the device state from the platform manager (reachability, admin lock, access mask)
    /// and the HORM state, and hands it to every registered listener whenever it changes. A
    /// listener gets the current state as soon as it registers.
    /// </summary>
    internal class DeviceStateService : IDeviceStateService
    {
        private readonly List<IDeviceStateListener> mListeners = new List<IDeviceStateListener>();
        private readonly object mStateLock = new object();
        private readonly IPlatformManagerService mPlatformManagerService;
        private readonly DeviceState mDeviceState = new DeviceState();

        public DeviceStateService(IPlatformManagerService platformManagerService, IEwfHormManagerService ewfHormManagerService)
        {
            mPlatformManagerService = platformManagerService;
            mPlatformManagerService.AdminAccessLockChanged += (s, e) => RefreshAdminAccess();
            mPlatformManagerService.AccessMaskChanged += (s, e) => UpdateState(state => state.AccessMask = e.AccessMask ?? new VTPModule.AccessMask());
            ewfHormManagerService.HormStateChanged += (s, e) => UpdateState(state =>
                state.DeviceMode = e.HormState.HormSupported && e.HormState.HormEnabled ? DeviceMode.FastBoot : DeviceMode.Configuration);

            Messenger.Default.Register<ServiceNotificationMessage<IPlatformManagerService>>(this, HandlePlatformManagerNotification);
            Messenger.Default.Register<DeviceConnectionMessage>(this, message =>
            {
                if (message.DeviceConnectionType == DeviceConnectionType.ConnectionBroken)
                {
                    UpdateState(state => state.ConnectionEstablished = false);
                }
            });
        }

        public void RegisterView(IDeviceStateListener listener)
        {
            DeviceState state;
            lock (mStateLock)
            {
                if (mListeners.Contains(listener)) { return; }

                mListeners.Add(listener);
                state = mDeviceState.Clone();
            }

            listener.DeviceStateChanged(state);
        }

        public void UnregisterView(IDeviceStateListener listener)
        {
            lock (mStateLock)
            {
                mListeners.Remove(listener);
            }
        }

        /// <summary>
        /// The device counts as connected while its platform manager is reachable; the lock state
        /// is read again each time it becomes reachable.
        /// </summary>
        private void HandlePlatformManagerNotification(ServiceNotificationMessage<IPlatformManagerService> message)
        {
            if (message.ServiceNotificationType == ServiceNotificationType.Available)
            {
                UpdateState(state => state.ConnectionEstablished = true);
                RefreshAdminAccess();
            }
            else if (message.ServiceNotificationType == ServiceNotificationType.NotReachable)
            {
                UpdateState(state => state.ConnectionEstablished = false);
            }
        }

        /// <summary>
        /// Reads the lock state and, while unlocked, the access mask; a locked device has no access.
        /// </summary>
        private void RefreshAdminAccess()
        {
            mPlatformManagerService.IsAdminAccessUnlocked((status, unlocked) =>
            {
                if (status != (int)VResults.OK) { return; }

                if (!unlocked)
                {
                    UpdateState(state =>
                    {
                        state.AdminAccessUnlocked = false;
                        state.AccessMask = new VTPModule.AccessMask();
                    });
                    return;
                }

                mPlatformManagerService.GetAccessMask((maskStatus, mask) => UpdateState(state =>
                {
                    state.AdminAccessUnlocked = true;
                    if (maskStatus == (int)VResults.OK && mask != null)
                    {
                        state.AccessMask = mask;
                    }
                }));
            });
        }

        private void UpdateState(System.Action<DeviceState> change)
        {
            DeviceState state;
            IDeviceStateListener[] listeners;
            lock (mStateLock)
            {
                change(mDeviceState);
                state = mDeviceState.Clone();
                listeners = mListeners.ToArray();
            }

            foreach (var listener in listeners)
            {
                listener.DeviceStateChanged(state);
            }
        }
    }
}
