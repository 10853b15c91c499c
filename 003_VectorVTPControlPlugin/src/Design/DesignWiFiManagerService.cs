namespace Vector.VTP.ControlPlugin.Design
{
#if DEBUG
    using System.Collections.Generic;
    using VTPModule;
    using Services;
    using Services.Models;

    /// <summary>
    /// A WiFi manager service.
    /// </summary>
    internal class DesignWiFiManagerService : IWiFiManagerService
    {
        /// <summary>
        /// Dummy implementation of the GetWiFiMode method.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void GetWiFiMode(ServiceCallback<WiFiMode> callback)
        {
            if (callback != null)
            {
                callback.Invoke(0, WiFiMode.Infrastructure);
            }
        }

        /// <summary>
        /// Dummy implementation of the SetWiFiMode method.
        /// </summary>
        /// <param name="mode">The WiFiMode to set.</param>
        /// <param name="callback">A callback.</param>
        public void SetWiFiMode(WiFiMode mode, ServiceCallback callback = null)
        {
            if (callback != null)
            {
                callback.Invoke(0);
            }
        }

        /// <summary>
        /// Dummy implementation of the GetHotspotConfiguration method.
        /// </summary>
        /// <param name="callback">A callback.</param>
        public void GetHotspotConfiguration(ServiceCallback<WiFiHotspotConfiguration> callback)
        {
            callback.Invoke(0, new WiFiHotspotConfiguration());
        }

        /// <summary>
        /// Dummy implementation of the SetHotspotConfiguration method.
        /// </summary>
        /// <param name="config">The hotspot configuration.</param>
        /// <param name="password">The hotspot password.</param>
        /// <param name="callback">A callback.</param>
        public void SetHotspotConfiguration(WiFiHotspotConfiguration config, string password, ServiceCallback callback = null)
        {
            if (callback != null)
            {
                callback.Invoke(0);
            }
        }

        /// <summary>
        /// Dummy implementation of the GetAvailableNetworks method.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void GetAvailableNetworks(ServiceCallback<IEnumerable<WiFiNetwork>> callback)
        {
            List<WiFiNetwork> networks = new List<WiFiNetwork>()
            {
                new WiFiNetwork() {SSID = "TestSSID", SecurityEnabled = true, SecurityType = WiFiSecurityType.WiFiSecurityTypeWpa2Psk, SignalQuality = 45},
                new WiFiNetwork() {SSID = "CustomerSSID", SecurityEnabled = true, SecurityType = WiFiSecurityType.WiFiSecurityTypeWpa2Psk, SignalQuality = 45},
                new WiFiNetwork() {SSID = "Fritz", SecurityEnabled = true, SecurityType = WiFiSecurityType.WiFiSecurityTypeWpa2Psk, SignalQuality = 45},
            };

            callback.Invoke(0, networks);
        }

        /// <summary>
        /// Gets the WLAN configurations.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void GetWiFiConfigurations(ServiceCallback<IEnumerable<VTPModule.WiFiConfiguration>> callback)
        {
            callback.Invoke(0, new VTPModule.WiFiConfiguration[] 
            { 
                new WiFiConfiguration() { ConfigId = "test" }
            });
        }

        /// <summary>
        /// Gets the WLAN configurations.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void GetWiFiConfigurations2(ServiceCallback<IEnumerable<VTPModule.WiFiConfiguration2>> callback)
        {
            callback.Invoke(0, new VTPModule.WiFiConfiguration2[] 
            { 
                new WiFiConfiguration2() { ConfigId = "test" }
            });
        }

        /// <summary>
        /// Sets the WLAN configurations.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="callback">The callback.</param>
        public void SetWiFiConfiguration(VTPModule.WiFiConfiguration configuration, ServiceCallback callback)
        {
        }

        /// <summary>
        /// Sets the WLAN configurations.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="callback">The callback.</param>
        public void SetWiFiConfiguration2(VTPModule.WiFiConfiguration2 configuration, ServiceCallback callback)
        {
        }

        /// <summary>
        /// Removes the specified configuration.
        /// </summary>
        /// <param name="configurationName">Name of the configuration.</param>
        /// <param name="callback">The callback.</param>
        public void RemoveConfiguration(string configurationName, ServiceCallback callback)
        {
        }

        /// <summary>
        /// Sets the WLAN configuration position.
        /// </summary>
        /// <param name="configurationName">Name of the configuration.</param>
        /// <param name="position">The position.</param>
        /// <param name="callback">The callback.</param>
        public void SetWiFiConfigurationPosition(string configurationName, uint position, ServiceCallback callback)
        {
        }

        /// <summary>
        /// Gets the current WLAN connection.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void GetCurrentWiFiConnection(ServiceCallback<WiFiConnection> callback)
        {
            callback.Invoke(0, new WiFiConnection() { ProfileName = "Test", Status = WiFiConnectionStatus.WiFiConnectionStatusConnected });
        }
        
        /// <summary>
        /// Removes the specified configuration.
        /// </summary>
        /// <param name="configurationName">Name of the configuration.</param>
        public void RemoveConfiguration(string configurationName)
        {
        }

        /// <summary>
        /// Sets the WLAN configuration position.
        /// </summary>
        /// <param name="configurationName">Name of the configuration.</param>
        /// <param name="position">The position.</param>
        public void SetWiFiConfigurationPosition(string configurationName, uint position)
        {
        }
    }
#endif
}
