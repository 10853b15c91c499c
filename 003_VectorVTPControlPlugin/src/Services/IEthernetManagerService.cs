namespace Vector.VTP.ControlPlugin.Services
{
    using Vector.VTP.ControlPlugin.Services.Marshaling;
    using Vector.VTP.ControlPlugin.Services.Models;
    using Vector.VTP.Core.VectorLightRPC;
    using Vector.VTP.Core.VTPIDL;

    /// <summary>
    /// Service interface for the EthernetManagerService.
    /// </summary>
    public interface IEthernetManagerService
    {
        /// <summary>
        /// Get LAN adapter settings.
        /// </summary>
        void GetLanAdapterSettings(ServiceCallback<AdapterSettings> callback);

        /// <summary>
        /// Get WiFi adapter settings.
        /// </summary>
        void GetWiFiAdapterSettings(ServiceCallback<AdapterSettings> callback);

        /// <summary>
        /// Modify LAN adapter settings. Call GetLanAdapterSettings to retrieve the current settings.
        /// </summary>
        void SetLanAdapterSettings(AdapterSettings settings, ServiceCallback callback = null);

        /// <summary>
        /// Modify WiFi adapter settings. Call GetWiFiAdapterSettings to retrieve the current settings.
        /// </summary>
        void SetWiFiAdapterSettings(AdapterSettings settings, ServiceCallback callback = null);
    }
}
