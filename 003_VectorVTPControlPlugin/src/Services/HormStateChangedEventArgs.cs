namespace Vector.VTP.ControlPlugin.Services
{
    using System;
    using Vector.VTP.Control;

    /// <summary>
    /// Event arguments for HormStateChanged events, containing the new HORM state of the device.
    /// </summary>
    public class HormStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HormStateChangedEventArgs" /> class.
        /// </summary>
        /// <param name="hormState">The HORM state read from the device.</param>
        public HormStateChangedEventArgs(VHormState hormState)
        {
            this.HormState = hormState;
        }

        /// <summary>
        /// Gets the HORM state read from the device.
        /// </summary>
        public VHormState HormState { get; private set; }
    }
}
