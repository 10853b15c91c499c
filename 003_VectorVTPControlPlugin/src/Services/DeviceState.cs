namespace Vector.VTP.ControlPlugin.Services
{
    /// <summary>
    /// The state of the device as the device state service hands it to its listeners.
    /// </summary>
    public class DeviceState
    {
        /// <summary>
        /// Gets or sets a value indicating whether the device's services are reachable.
        /// </summary>
        public bool ConnectionEstablished { get; set; }

        /// <summary>
        /// Gets or sets the mode the device runs in.
        /// </summary>
        public DeviceMode DeviceMode { get; set; } = DeviceMode.IndeterminateState;

        /// <summary>
        /// Gets or sets a value indicating whether admin access is unlocked.
        /// </summary>
        public bool AdminAccessUnlocked { get; set; }

        /// <summary>
        /// Gets or sets the access mask of the device; all access is off while admin access is locked.
        /// </summary>
        public VTPModule.AccessMask AccessMask { get; set; } = new VTPModule.AccessMask();

        /// <summary>
        /// Returns a copy, so that a listener never sees a later change.
        /// </summary>
        public DeviceState Clone()
        {
            return (DeviceState)MemberwiseClone();
        }
    }
}
