// Stand-in for the maker's assembly Vector.HardwareConfigurator.Plugins: a plain replacement written from the
// callers in part 001, not the maker's code. It knows one device type with one variant, described below.
using System;
using System.Collections.Generic;
using System.Linq;
using Vector.HardwareConfigurator.Plugins.CommonImplementations;
using Vector.Networkinterfaces.ConfigData.Eth;
using Channel = Vector.HardwareConfigurator.Plugins.CommonImplementations.Channel;
using Vector.Networkinterfaces.ConfigData.Uplink;

namespace Vector.HardwareConfigurator.Plugins
{
    /// <summary>
    /// Gives the device types and their variants by type name.
    /// </summary>
    public class PluginAPIService : IPluginApiService
    {
        private static readonly List<HwType> mHwTypes = new List<HwType> { CreateVN5640() };

        public IHWType GetHWType(string hwTypeName)
        {
            return Find(hwTypeName);
        }

        public IHWVariant GetHWVariant(string hwTypeName, List<Tuple<uint, uint>> revision)
        {
            return Find(hwTypeName)?.Variants.FirstOrDefault(v => v.FitsRevision(revision));
        }

        public IEnumerable<IHWVariant> GetHWVariants(string hwTypeName)
        {
            return Find(hwTypeName)?.Variants ?? Enumerable.Empty<IHWVariant>();
        }

        private static HwType Find(string hwTypeName)
        {
            return mHwTypes.FirstOrDefault(t => string.Equals(t.Name, hwTypeName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// An Ethernet interface with six automotive ports (one 100 Mbit PHY on the D-SUB, or 100/1000 Mbit
        /// PHYs), two standard RJ45 ports, a USB uplink and an uplink on the last RJ45 port.
        /// </summary>
        private static HwType CreateVN5640()
        {
            var channels = new List<IChannel>();
            for (int portId = 0; portId < 6; portId++)
            {
                var speeds = portId < 4 ? new List<Speed> { Speed.Fdx100 } : new List<Speed> { Speed.Fdx100, Speed.Fdx1000 };
                channels.Add(new Channel(portId, "Port" + (portId + 1), new Phy(PhyType.ethernet, Connector.DSUB, speeds, portId < 2)));
            }
            for (int portId = 6; portId < 8; portId++)
            {
                channels.Add(new Channel(portId, "Port" + (portId + 1), new Phy(PhyType.rs, Connector.RJ45,
                    new List<Speed> { Speed.RsAuto, Speed.Fdx10, Speed.Fdx100, Speed.Fdx1000, Speed.Hdx10, Speed.Hdx100 }, false)));
            }

            var variant = new CommonHwVariant(channels)
            {
                Revisions = new List<uint> { 1, 2 },
                CanUseRelays = true,
                NumberOfPhysicalPortsPerDevice = 8,
                NumberOfVirtualPortsPerDevice = 8,
                NumberOfPhysicalPortsPerSegment = 8,
                NumberOfVirtualPortsPerSegment = 4,
                NumberOfSegmentsPerDevice = 8,
                NumberOfVLANsPerDevice = 32,
                MaxFilterBlocksPerUplink = 8,
                PortWithoutTwinkle = new List<int> { 7 },
                SupportsLink = true,
                SupportsSwitch = true,
                SupportsVLAN = true,
                Uplinks = new List<IUplink>
                {
                    new UplinkInfo(null, null, UplinkType.USB),
                    new UplinkInfo(7, "Port8", UplinkType.EthMaster, UplinkType.Mirror),
                },
            };
            return new HwType("VN5640", variant);
        }
    }
}
