// Stand-in for the maker's assembly Vector.HardwareConfigurator.Model.AbstractDataModel: a plain
// replacement holding only what the configuration program calls.
namespace Vector.HardwareConfigurator.Model.AbstractDataModel
{
    /// <summary>Kind of a segment: a switch, or a direct link between two ports.</summary>
    public enum SegmentEnumType
    {
        Switch,
        Mirror,
    }

    /// <summary>Which port of a transparent direct link gives the clock.</summary>
    public enum LTMasterSlaveSelectionType
    {
        k_None,
        Master,
        Slave,
    }

    /// <summary>How a switch forwards frames.</summary>
    public enum FrameForwardType
    {
        StoreAndForward,
        BufferPerPort,
    }

    /// <summary>Speed and duplex of an Ethernet channel.</summary>
    public enum SpeedType
    {
        /// <summary>Speed negotiated.</summary>
        Auto,
        /// <summary>10 Mbit/s full duplex.</summary>
        Speed10MB,
        /// <summary>100 Mbit/s full duplex.</summary>
        Speed100MB,
        /// <summary>1 Gbit/s full duplex.</summary>
        GSbMau,
        /// <summary>10 Gbit/s full duplex.</summary>
        Maximum,
        /// <summary>100 Mbit/s half duplex.</summary>
        Minimum,
        /// <summary>1 Gbit/s half duplex.</summary>
        Speed1000MBHalf,
        /// <summary>10 Mbit/s half duplex.</summary>
        Speed10MB1PPB14,
        /// <summary>2.5 Gbit/s full duplex.</summary>
        Speed1PPb6_G,
        /// <summary>5 Gbit/s full duplex.</summary>
        Speed1PPb5_G,
    }

    /// <summary>
    /// Speed a channel offers while negotiating. <see cref="AutoNegotiationSpeed"/> (first, so
    /// that a channel without capabilities reads as it) leaves the capability open.
    /// </summary>
    public enum AutoNegotiationCapability
    {
        AutoNegotiationSpeed,
        SF10BaseT,
        SF100BaseT,
        SF1000BaseT,
        HD10BaseT,
        HD100BaseT,
        HD1000BaseT,
        F1000BaseT,
        F2500BaseT,
        F5000BaseT,
    }

    /// <summary>Connector of an Ethernet channel.</summary>
    public enum ConnectorType
    {
        RJ45,
        DSUB,
        BASEBP,
    }

    /// <summary>Clock role of an automotive (BroadR-Reach) channel.</summary>
    public enum BrClockType
    {
        Auto,
        Master,
        Slave,
    }

    /// <summary>Direction of the frames a filter rule matches.</summary>
    public enum Dir
    {
        PortToHost,
        HostToPort,
    }
}
