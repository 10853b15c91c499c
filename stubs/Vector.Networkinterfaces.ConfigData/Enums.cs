// Stand-in for the maker's assembly Vector.Networkinterfaces.ConfigData: a plain replacement
// holding only what the configuration program calls. These enums are written by hand (protoc
// would rename their values); the messages in Protos/ hold them as int32.

namespace Vector.Networkinterfaces.ConfigData.Eth
{
    /// <summary>Speed and duplex a PHY offers.</summary>
    public enum Speed
    {
        /// <summary>Auto-negotiation over all speeds of the PHY.</summary>
        RsAuto,
        /// <summary>Auto-negotiation limited to 100 Mbit/s full duplex.</summary>
        kRsAutoFDX100,
        /// <summary>Auto-negotiation limited to 1 Gbit/s full duplex.</summary>
        kRsAutoFDX1000,
        Fdx10,
        Hdx10,
        Fdx100,
        Hdx100,
        Fdx1000,
        Hdx1000,
        Fdx2500,
        Fdx5000,
        Fdx10000,
    }

    /// <summary>Connector of a channel.</summary>
    public enum Connector
    {
        RJ45,
        DSUB,
        BASEBP,
    }
}

namespace Vector.Networkinterfaces.ConfigData.Uplink
{
    /// <summary>Kind of connection an uplink uses.</summary>
    public enum UplinkType
    {
        USB,
        EthMaster,
        Mirror,
    }
}

namespace Vector.Networkinterfaces.ConfigData.Filter
{
    /// <summary>Frame field a device filter compares.</summary>
    public enum FieldType
    {
        Unknown,
        VlanId,
        DestinationMac,
        SourceMac,
        EtherType,
        Direction,
        Port,
        DestinationIp,
        SourceIp,
        DestinationIpPair,
        SourceIpPair,
        VanDongenId,
        EtherTypeDataContainer,
        MacInMacDestination,
        MacInMacSource,
        MacInMacVlanId,
    }
}
