// Stand-in for the maker's assembly Vector.HardwareConfigurator.Model.AbstractDataModel: a plain
// replacement holding only what the configuration program calls.
using System.Collections.Generic;
using System.Xml.Serialization;
using Vector.HardwareConfigurator.Model.Utils;

namespace Vector.HardwareConfigurator.Model.AbstractDataModel
{
    /// <summary>The device's Ethernet channels.</summary>
    public class EthernetConfiguration
    {
        [XmlArrayItem("EthChannel")]
        public List<EthChannel> EthChannels { get; set; } = new List<EthChannel>();
    }

    /// <summary>
    /// One physical connector of the device with its mode. <see cref="PortRef"/> names the segment
    /// port that uses it; a channel without one is only there for an uplink.
    /// </summary>
    public class EthChannel
    {
        [XmlAttribute]
        public string UniqueID { get; set; }

        /// <summary>One-based connector number.</summary>
        [XmlAttribute]
        public ushort PhysicalPortNumber { get; set; }

        [XmlAttribute]
        public string PortRef { get; set; }

        public BrClockType? MasterSlave { get; set; }

        public SpeedType Speed { get; set; }

        public ConnectorType Connector { get; set; }

        [XmlArrayItem("Capability")]
        public List<AutoNegotiationCapability> AutoNegotiationCapabilities { get; set; } = new List<AutoNegotiationCapability>();

        public bool LegacyMode { get; set; }
    }

    /// <summary>A switch or direct link of a network, with its ports.</summary>
    public class Segment
    {
        [XmlAttribute]
        public string Name { get; set; }

        public SegmentEnumType SegmentType { get; set; }

        public bool LinkTransparency { get; set; }

        public LTMasterSlaveSelectionType LTMasterSlave { get; set; }

        /// <summary>Unique id of the LT master port; see <see cref="LTMasterPort"/>.</summary>
        public string LTMasterPortRef { get; set; }

        /// <summary>The port <see cref="LTMasterPortRef"/> names, once references are resolved.</summary>
        [XmlIgnore]
        public Port LTMasterPort { get; set; }

        public bool ForwardGPTP { get; set; }

        public RelayPowerMode PowerOnState { get; set; }

        public RelayPowerMode PowerOffState { get; set; }

        public FrameForwardType SwitchFrameForwardType { get; set; }

        [XmlArrayItem("Port")]
        public List<Port> Ports { get; set; } = new List<Port>();
    }

    /// <summary>A port of a segment: physical when an <see cref="EthChannel"/> refers to it, else virtual.</summary>
    public class Port
    {
        [XmlAttribute]
        public string UniqueId { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public EgressVLANConfiguration EgressVLANConfiguration { get; set; }

        public IngressVLANConfiguration IngressVLANConfiguration { get; set; }

        /// <summary>Null when the port belongs to no VLAN.</summary>
        [XmlArrayItem("VLANMembership")]
        public List<VLANMembership> VLANMemberships { get; set; }
    }

    /// <summary>Tagging of frames leaving a port.</summary>
    public class EgressVLANConfiguration
    {
        public bool EgressUntag { get; set; }

        public int EgressUntagCount { get; set; }
    }

    /// <summary>VLAN given to frames entering a port.</summary>
    public class IngressVLANConfiguration
    {
        [XmlAttribute]
        public string VLANRef { get; set; }

        /// <summary>True: only untagged frames get the VLAN; false: every frame is tagged with it.</summary>
        public bool TagOnlyIfUntagged { get; set; }
    }

    /// <summary>A port's membership in a VLAN of its network.</summary>
    public class VLANMembership
    {
        [XmlAttribute]
        public string VLANRef { get; set; }

        /// <summary>The VLAN <see cref="VLANRef"/> names, once references are resolved.</summary>
        [XmlIgnore]
        public VLAN Vlan { get; set; }
    }

    /// <summary>A VLAN of a network.</summary>
    public class VLAN
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public ushort VLANId { get; set; }

        [XmlAttribute]
        public string UniqueId { get; set; }
    }
}
