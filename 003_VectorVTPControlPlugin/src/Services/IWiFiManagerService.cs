namespace Vector.VTP.ControlPlugin.Services
{
    using System.Collections.Generic;
    using Vector.VTP.ControlPlugin.Services.Marshaling;
    using Vector.VTP.Core.Logging;
    using Vector.VTP.Core.VectorLightRPC;
    using Vector.VTP.Core.VTPIDL;
    using VTPModule;

    /// <summary>
    /// Callback-based WiFi operations. Each callback receives a nullable status code, and setters
    /// accept a null callback when no completion notice is needed.
    /// </summary>
    public interface IWiFiManagerService
    {
        /// <summary>
        /// Get the current WiFi mode.
        /// </summary>
        void GetWiFiMode(ServiceCallback<VTPModule.WiFiMode> callback);

        /// <summary>
        /// Change the WiFi mode.
        /// </summary>
        /// <param name="mode">New mode.</param>
        /// <param name="callback">Optional callback invoked when the operation is complete.</param>
        void SetWiFiMode(VTPModule.WiFiMode mode, ServiceCallback callback = null);

        /// <summary>
        /// Gets the current WiFi hotspot configuration.
        /// </summary>
        void GetHotspotConfiguration(ServiceCallback<VTPModule.WiFiHotspotConfiguration> callback);

        /// <summary>
        /// Sets the current WiFi hotspot configuration.
        /// </summary>
        /// <param name="config">Hotspot configuration.</param>
        /// <param name="password">Password.</param>
        /// <param name="callback">Optional callback invoked when the operation is complete.</param>
        void SetHotspotConfiguration(VTPModule.WiFiHotspotConfiguration config, string password, ServiceCallback callback = null);

        /// <summary>
        /// Gets a list of currently available WiFi networks.
        /// </summary>
        void GetAvailableNetworks(ServiceCallback<IEnumerable<VTPModule.WiFiNetwork>> callback);

        /// <summary>
        /// Gets preconfigured WiFi networks.
        /// </summary>
        void GetWiFiConfigurations(ServiceCallback<IEnumerable<VTPModule.WiFiConfiguration>> callback);

        /// <summary>
        /// Gets preconfigured WiFi networks.
        /// </summary>
        void GetWiFiConfigurations2(ServiceCallback<IEnumerable<VTPModule.WiFiConfiguration2>> callback);

        /// <summary>
        /// Saves the passed configuration.
        /// </summary>
        /// <param name="configuration">Network configuration.</param>
        /// <param name="callback">Optional callback invoked when the operation is complete.</param>
        void SetWiFiConfiguration(VTPModule.WiFiConfiguration configuration, ServiceCallback callback = null);

        /// <summary>
        /// Saves the passed configuration.
        /// </summary>
        /// <param name="configuration">Network configuration.</param>
        /// <param name="callback">Optional callback invoked when the operation is complete.</param>
        void SetWiFiConfiguration2(VTPModule.WiFiConfiguration2 configuration, ServiceCallback callback = null);

        /// <summary>
        /// Removes the passed configuration.
        /// </summary>
        /// <param name="configurationName">Name of network configuration.</param>
        /// <param name="callback">Optional callback invoked when the operation is complete.</param>
        void RemoveConfiguration(string configurationName, ServiceCallback callback = null);

        /// <summary>
        /// Changes the connection attempt priority of the WiFi configuration with the passed name.
        /// </summary>
        /// <param name="configurationName">Name of network configuration.</param>
        /// <param name="position">New connection attempt priority.</param>
        /// <param name="callback">Optional callback invoked when the operation is complete.</param>
        void SetWiFiConfigurationPosition(string configurationName, uint position, ServiceCallback callback = null);

        /// <summary>
        /// Gets the identifier of the currently chosen WiFi network.
        /// </summary>
        void GetCurrentWiFiConnection(ServiceCallback<VTPModule.WiFiConnection> callback);
    }
}
