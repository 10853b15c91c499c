namespace Vector.VTP.ControlPlugin.Services
{
    using System;
    using Vector.VTP.Control;

    /// <summary>
    /// Keeps the HORM (fast boot) state last read from the device and tells its subscribers when
    /// a new state has been read.
    /// </summary>
    internal class EwfHormManagerService : IEwfHormManagerService
    {
        /// <summary>
        /// Gets the HORM state last read from the device, or null before the first read.
        /// </summary>
        public VHormState HormState { get; private set; }

        /// <summary>
        /// Raised when the HORM state changes.
        /// </summary>
        public event EventHandler<HormStateChangedEventArgs> HormStateChanged;

        /// <summary>
        /// Update the HORM state read from the target device.
        /// </summary>
        /// <param name="state">The new HORM state.</param>
        public void UpdateHormState(VHormState state)
        {
            HormState = state;
            HormStateChanged?.Invoke(this, new HormStateChangedEventArgs(state));
        }
    }
}
