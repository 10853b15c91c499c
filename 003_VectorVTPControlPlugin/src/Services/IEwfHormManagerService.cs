namespace Vector.VTP.ControlPlugin.Services
{
    using System;
    using Vector.VTP.ControlPlugin.Services.Models;
    using Vector.VTP.ControlPlugin.Services.Marshaling;
    using Vector.VTP.Control;
    using Vector.VTP.Core.VectorLightRPC;
    using Vector.VTP.Core.VTPIDL;

    /// <summary>
    /// EWF settings Service Interface.
    /// </summary>
    public interface IEwfHormManagerService
    {
        /// <summary>
        /// Update the HORM state on the target device.
        /// </summary>
        /// <param name="state">The new HORM state.</param>
        void UpdateHormState(VHormState state);

        /// <summary>
        /// Raised when the HORM state changes.
        /// </summary>
        event EventHandler<HormStateChangedEventArgs> HormStateChanged;
    }
}
