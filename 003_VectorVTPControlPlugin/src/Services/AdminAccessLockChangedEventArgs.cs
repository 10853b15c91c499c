namespace Vector.VTP.ControlPlugin.Services
{
    using System;

    /// <summary>
    /// Event arguments for AdminAccessLockChanged events.
    /// </summary>
    public class AdminAccessLockChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AdminAccessLockChangedEventArgs" /> class.
        /// </summary>
        /// <param name="unlocked"><c>true</c> if admin access is unlocked; <c>false</c> if it is locked.</param>
        public AdminAccessLockChangedEventArgs(bool unlocked)
        {
            this.Unlocked = unlocked;
        }

        /// <summary>
        /// Gets a value indicating whether admin access is unlocked.
        /// </summary>
        public bool Unlocked { get; private set; }
    }
}
