namespace Vector.VTP.ControlPlugin.Services
{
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
}
