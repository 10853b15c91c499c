namespace Vector.VTP.ControlPlugin.Messages
{
    using GalaSoft.MvvmLight.Messaging;

    /// <summary>
    /// A message that passes notifications about changes in the current device connection.
    /// </summary>
    public class DeviceConnectionMessage : NotificationMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceConnectionMessage"/> class.
        /// </summary>
        /// <param name="device">The device ID.</param>
        /// <param name="message">The message text.</param>
        /// <param name="type">The type of the device connection change.</param>
        public DeviceConnectionMessage(string device, string message, DeviceConnectionType type) : base(message)
        {
            // The device ID is stored as given, with no check for null or empty, so receivers must
            // handle either.
            this.Device = device;
            this.DeviceConnectionType = type;
        }

        /// <summary>
        /// Gets the identifier of the device.
        /// </summary>
        /// <value>The device Id.</value>
        public string Device
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the device connection type.
        /// </summary>
        public DeviceConnectionType DeviceConnectionType
        {
            // The change type is fixed at construction, so a receiver sees one consistent change
            // per message and never a later overwrite.
            get;
            private set;
        }
    }
}
