namespace Vector.VTP.ControlPlugin.Messages
{
    using GalaSoft.MvvmLight.Messaging;

    /// <summary>
    /// A message.
    /// </summary>
    internal class ConnectionNameChangedMessage : NotificationMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionNameChangedMessage"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="message">The message.</param>
        public ConnectionNameChangedMessage(string device, string message) : base(message)
        {
            // The device is stored unchecked; the base class holds the message text, which
            // receivers can read as the notification.
            this.Device = device;
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>The device.</value>
        public string Device { get; private set; }
    }
}
