namespace Vector.VTP.ControlPlugin.Services
{
    using System.Threading.Tasks;
    using Vector.VTP.ControlPlugin.Services.Marshaling;
    using Vector.VTP.Core.Logging.Logger;
    using Vector.VTP.Core.VectorLightRPC;
    using Vector.VTP.Core.VTPIDL;

    public interface IRemoteCoreManagerService
    {
        /// <summary>
        /// Retrieves the current Remote-Core settings.
        /// </summary>
        /// <returns>Remote-Core settings on success.</returns>
        Task<StatusResult<VTPModule.RemoteCoreSettings>> GetRemoteCoreSettings();

        /// <summary>
        /// Sets Remote-Core settings on the device.
        /// </summary>
        /// <param name="settings">Settings to save.</param>
        Task<StatusResult> SetRemoteCoreSettings(VTPModule.RemoteCoreSettings settings);
    }
}
