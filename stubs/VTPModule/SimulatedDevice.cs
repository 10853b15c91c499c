// Stand-in for the device behind the RPC services (PlatformManager, WiFiManager, RemoteCoreManager);
// not a device. One in-memory device per RPC endpoint keeps what its services set.
namespace VTPModule
{
    using System.Collections.Generic;

    /// <summary>
    /// The state of one device: admin access, access mask, WLAN, hotspot and remote-core settings.
    /// </summary>
    internal class SimulatedDevice
    {
        private static readonly Dictionary<string, SimulatedDevice> sDevices = new Dictionary<string, SimulatedDevice>();

        /// <summary>
        /// The device reached through the endpoint; created on first use.
        /// </summary>
        internal static SimulatedDevice At(string endpoint)
        {
            lock (sDevices)
            {
                SimulatedDevice device;
                if (!sDevices.TryGetValue(endpoint, out device))
                {
                    device = new SimulatedDevice();
                    sDevices.Add(endpoint, device);
                }

                return device;
            }
        }

        /// <summary>
        /// Null while no admin password has been set.
        /// </summary>
        internal string AdminPassword;
        internal bool AdminAccessUnlocked;
        internal AccessMask AccessMask = new AccessMask();

        internal WiFiMode WiFiMode = WiFiMode.None;
        /// <summary>
        /// The WLAN profiles (WiFiConfiguration or WiFiConfiguration2) in their order; the index is the position.
        /// </summary>
        internal readonly List<object> Profiles = new List<object>();
        internal WiFiHotspotConfiguration Hotspot = new WiFiHotspotConfiguration { MaxUser = 1, Channel = 1 };
        internal string HotspotPassword = string.Empty;

        internal RemoteCoreSettings RemoteCoreSettings = new RemoteCoreSettings();
    }
}
