// Stand-in for the maker's assembly Vector.HardwareConfigurator.Plugins: a plain replacement written from the
// callers in part 001, not the maker's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Vector.Networkinterfaces.ConfigData.Eth;
using Vector.Networkinterfaces.ConfigData.Uplink;

namespace Vector.HardwareConfigurator.Plugins.CommonImplementations
{
    /// <summary>
    /// A device type with its variants.
    /// </summary>
    public class HwType : IHWType
    {
        public HwType(string name, params CommonHwVariant[] variants)
        {
            Name = name;
            Variants = variants.ToList();
        }

        public string Name { get; }
        public List<CommonHwVariant> Variants { get; }
    }

    public class Channel : IChannel
    {
        public Channel(int portId, string name, params IPHY[] phys)
        {
            PortID = portId;
            Name = name;
            PHYs = phys.ToList();
        }

        public int PortID { get; }
        public string Name { get; }
        public bool AssignableToNetwork { get; set; } = true;
        public List<IPHY> PHYs { get; }
    }

    public class Phy : IPHY
    {
        public Phy(PhyType phyType, Connector connector, List<Speed> speeds, bool legacyMode)
        {
            PhyType = phyType;
            ConnectorReal = connector;
            Speeds = speeds;
            LegacyMode = legacyMode;
        }

        public PhyType PhyType { get; }
        public Connector ConnectorReal { get; }
        public List<Speed> Speeds { get; }
        public bool LegacyMode { get; }
    }

    public class UplinkInfo : IUplink
    {
        public UplinkInfo(int? portId, string portName, params UplinkType[] allowedUplinks)
        {
            PortID = portId;
            PortName = portName;
            AllowedUplinks = allowedUplinks.ToList();
        }

        public int? PortID { get; }
        public string PortName { get; }
        public List<UplinkType> AllowedUplinks { get; }
    }
}
