namespace Vector.VTP.ControlPlugin.Messages
{
    using GalaSoft.MvvmLight.Messaging;

    /// <summary>
    /// A message.
    /// </summary>
    internal class SynchronizationMessage : NotificationMessage
    {
        /// <summary>
        /// Gets the type of the sychronization.
        /// </summary>
        /// <value>The type of the sychronization.</value>
        public SychronizationType SychronizationType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizationMessage"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="sychronizationType">Type of the sychronization.</param>
        public SynchronizationMessage(string message, SychronizationType sychronizationType) : base(message)
        {
            // The type is stored here but has a public setter, so a receiver can change it after
            // sending, and later receivers see that change.
            this.SychronizationType = sychronizationType;
        }
    }
}
