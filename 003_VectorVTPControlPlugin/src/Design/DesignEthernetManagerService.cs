namespace Vector.VTP.ControlPlugin.Design
{
#if DEBUG
    using System.Security;
    using VTPModule;
    using Services;
    using Services.Models;

    /// <summary>
    /// Design ethernet manager service.
    /// </summary>
    internal class DesignEthernetManagerService : IEthernetManagerService
    {
        /// <summary>
        /// Gets the setting details for the LAN adapter.
        /// </summary>
        /// <param name="callback">Responses will be sent back to this callback</param>
        public void GetLanAdapterSettings(ServiceCallback<AdapterSettings> callback)
        {
            callback.Invoke(0, new AdapterSettings()
            {
                Address = "192.168.2.100",
                Subnet = "255.255.255.0",
                Gateway = "192.168.0.1",
                EnableDHCP = false,
            });
        }

        /// <summary>
        /// Gets the setting details for the WiFi adapter.
        /// </summary>
        /// <param name="callback">Responses will be sent back to this callback</param>
        public void GetWiFiAdapterSettings(ServiceCallback<AdapterSettings> callback)
        {
            callback.Invoke(0, new AdapterSettings()
            {
                Address = "192.168.20.100",
                Subnet = "255.255.255.0",
                Gateway = "192.168.0.1",
                EnableDHCP = false,
            });
        }

        /// <summary>
        /// Sets the settings for the LAN adapter.
        /// </summary>
        /// <param name="settings">The AdapterSettings object containing the settings.</param>
        /// <param name="callback">Responses will be sent back to this callback</param>
        public void SetLanAdapterSettings(AdapterSettings settings, ServiceCallback callback)
        {
        }

        /// <summary>
        /// Sets the settings for the WiFi adapter.
        /// </summary>
        /// <param name="settings">The AdapterSettings object containing the settings.</param>
        /// <param name="callback">Responses will be sent back to this callback</param>
        public void SetWiFiAdapterSettings(AdapterSettings settings, ServiceCallback callback)
        {
        }
    }
#endif
}
