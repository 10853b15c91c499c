// Stand-in for the device's ethernet manager RPC service (IDL namespace VTPModule: EthernetManager
// with its data class); not the device's service.
// It keeps the IP settings of the LAN and the WiFi adapter of the in-memory
// SimulatedDevice of the proxy's endpoint.
namespace VTPModule
{
    using System.Collections.Generic;
    using System.Net;
    using System.Runtime.CompilerServices;
    using VectorLightRPCNet;

    /// <summary>
    /// The device's adapters whose IP settings the ethernet manager keeps.
    /// </summary>
    public enum EthernetAdapterType
    {
        Lan,
        WiFi
    }

    /// <summary>
    /// IP settings of one adapter.
    /// </summary>
    public class IpAdapterSettings
    {
        public string AdapterName { get; set; } = string.Empty;
        public bool DhcpEnabled { get; set; } = true;
        public string IpAddress { get; set; } = string.Empty;
        public string SubnetMask { get; set; } = string.Empty;
        public string Gateway { get; set; } = string.Empty;

        internal IpAdapterSettings Copy() { return (IpAdapterSettings)MemberwiseClone(); }
    }

    /// <summary>
    /// IP settings of the device's LAN and WiFi adapter.
    /// </summary>
    public class EthernetManager : DeviceServiceProxy
    {
        private static readonly ConditionalWeakTable<SimulatedDevice, Dictionary<EthernetAdapterType, IpAdapterSettings>> sAdapters =
            new ConditionalWeakTable<SimulatedDevice, Dictionary<EthernetAdapterType, IpAdapterSettings>>();

        internal EthernetManager(ORB orb, uint connectionHandle) : base(orb, connectionHandle)
        {
        }

        public int GetAdapterSettings(EthernetAdapterType adapter, out IpAdapterSettings settings)
        {
            return Read(device => AdaptersOf(device)[adapter].Copy(), out settings);
        }

        /// <summary>
        /// Static settings need a valid IPv4 address and subnet mask; the adapter keeps its name.
        /// </summary>
        public int SetAdapterSettings(EthernetAdapterType adapter, IpAdapterSettings settings)
        {
            return Run(device =>
            {
                IPAddress parsed;
                if (settings == null ||
                    (!settings.DhcpEnabled && (!IPAddress.TryParse(settings.IpAddress, out parsed) || !IPAddress.TryParse(settings.SubnetMask, out parsed))))
                {
                    return StatusCode.CONFIGURATION_WRITE_ERROR;
                }

                var adapters = AdaptersOf(device);
                var stored = settings.Copy();
                stored.AdapterName = adapters[adapter].AdapterName;
                adapters[adapter] = stored;
                return StatusCode.SUCCESS;
            });
        }

        private static Dictionary<EthernetAdapterType, IpAdapterSettings> AdaptersOf(SimulatedDevice device)
        {
            return sAdapters.GetValue(device, d => new Dictionary<EthernetAdapterType, IpAdapterSettings>
            {
                { EthernetAdapterType.Lan, new IpAdapterSettings { AdapterName = "Ethernet" } },
                { EthernetAdapterType.WiFi, new IpAdapterSettings { AdapterName = "WLAN" } }
            });
        }
    }
}
