namespace Vector.VTP.ControlPlugin.Services
{
    using System;

    /// <summary>
    /// Event arguments for AccesMaskChanged events.
    /// Containing new access mask specifying access properties for a terminal.
    /// </summary>
    public class AccessMaskChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccessMaskChangedEventArgs" /> containing the specified set of access properties.
        /// </summary>
        /// <param name="accessMask">Access mask specifying access properties for the terminal.</param>
        public AccessMaskChangedEventArgs(VTPModule.AccessMask accessMask)
        {
            // The mask is stored as given. The setter is public, so a handler can replace the mask
            // after construction.
            this.AccessMask = accessMask;
        }

        /// <summary>
        /// Gets or sets access mask specifying access properties for a terminal.
        /// </summary>
        public VTPModule.AccessMask AccessMask { get; set; }
    }
}
