// Stand-in for the data classes and enums of the device's RPC interface (IDL namespace VTPModule);
// not the device's IDL.
namespace VTPModule
{
    /// <summary>
    /// Status codes of the device's services; 0 is success.
    /// </summary>
    public enum StatusCode
    {
        SUCCESS = 0,
        ACCESS_DENIED,
        FACTORY_CONFIGURATION_EXISTS,
        CONFIGURATION_ALREADY_SET,
        CONFIGURATION_READONLY,
        CONFIGURATION_READ_ERROR,
        CONFIGURATION_WRITE_ERROR,
        WiFiManager_CannotConnect,
        WiFiManager_CannotDeleteConfiguration,
        WiFiManager_NoConnectionsActive,
        NotSupported
    }

    public enum WiFiMode
    {
        None,
        Infrastructure,
        AccessPoint
    }

    public enum WiFiSecurityType
    {
        WiFiSecurityTypeNone,
        WiFiSecurityTypeWep,
        WiFiSecurityTypeWpaPsk,
        WiFiSecurityTypeWpa2Psk,
        WiFiSecurityTypeWpaEnterprise
    }

    public enum WiFiEncryptionType
    {
        WiFiEncryptionTypeNone,
        WiFiEncryptionTypeWep,
        WiFiEncryptionTypeTkip,
        WiFiEncryptionTypeAes
    }

    public enum WiFiConnectionStatus
    {
        WiFiConnectionStatusConnected,
        WiFiConnectionStatusAdHocNetworkFormed,
        WiFiConnectionStatusDisconnecting,
        WiFiConnectionStatusDisconnected,
        WiFiConnectionStatusAssociating,
        WiFiConnectionStatusDiscovering,
        WiFiConnectionStatusAuthenticating
    }

    public enum WiFiFrequency
    {
        WiFi24G,
        WiFi5G
    }

    /// <summary>
    /// Which access a user without admin rights has.
    /// </summary>
    public class AccessMask
    {
        public bool WiFi { get; set; }

        public bool Mobile { get; set; }

        internal AccessMask Copy() { return (AccessMask)MemberwiseClone(); }
    }

    public class RemoteCoreSettings
    {
        public string SessionIdentifier { get; set; } = string.Empty;
        public string SessionPassword { get; set; } = string.Empty;
        public string ServerAddress { get; set; } = string.Empty;
        public string ServerUserName { get; set; } = string.Empty;
        public string ServerPassword { get; set; } = string.Empty;
        public string ProxyAddress { get; set; } = string.Empty;
        public string ProxyUserName { get; set; } = string.Empty;
        public string ProxyPassword { get; set; } = string.Empty;
        public uint Flags { get; set; }
        public uint RpcTimeoutMilliseconds { get; set; }

        internal RemoteCoreSettings Copy() { return (RemoteCoreSettings)MemberwiseClone(); }
    }

    /// <summary>
    /// A wireless network the device's adapter sees.
    /// </summary>
    public class WiFiNetwork
    {
        public string SSID { get; set; } = string.Empty;
        public bool SecurityEnabled { get; set; }
        public WiFiSecurityType SecurityType { get; set; }
        public WiFiEncryptionType EncryptionType { get; set; }
        public uint SignalQuality { get; set; }

    }

    /// <summary>
    /// A WLAN profile given by its settings.
    /// </summary>
    public class WiFiConfiguration
    {
        public string ConfigId { get; set; } = string.Empty;
        public string SSID { get; set; } = string.Empty;
        public bool AutoConnect { get; set; }
        public WiFiSecurityType SecurityType { get; set; }
        public string Passphrase { get; set; } = string.Empty;
        public WiFiEncryptionType EncryptionType { get; set; }
        public bool IsAccessPoint { get; set; }
        public uint Position { get; set; }

        internal WiFiConfiguration Copy() { return (WiFiConfiguration)MemberwiseClone(); }
    }

    /// <summary>
    /// A WLAN profile given by an XML profile and user-credentials file.
    /// </summary>
    public class WiFiConfiguration2
    {
        public string ConfigId { get; set; } = string.Empty;
        public string SSID { get; set; } = string.Empty;
        public WiFiSecurityType SecurityType { get; set; }
        public string XmlProfileFileName { get; set; } = string.Empty;
        public string XmlUserCredentialsFileName { get; set; } = string.Empty;
        public string XmlProfileFileContent { get; set; } = string.Empty;
        public string XmlUserCredentialsFileContent { get; set; } = string.Empty;
        public uint Position { get; set; }

        internal WiFiConfiguration2 Copy() { return (WiFiConfiguration2)MemberwiseClone(); }
    }

    public class WiFiConnection
    {
        public string ProfileName { get; set; } = string.Empty;
        public WiFiConnectionStatus Status { get; set; }
    }

    public class WiFiHotspotConfiguration
    {
        public string Name { get; set; } = string.Empty;
        public uint MaxUser { get; set; }
        public WiFiFrequency Frequency { get; set; }
        public uint Channel { get; set; }

        internal WiFiHotspotConfiguration Copy() { return (WiFiHotspotConfiguration)MemberwiseClone(); }
    }

    /// <summary>
    /// A log file on the device (named by the design-time platform service only).
    /// </summary>
    public class LogFile
    {
    }
}
