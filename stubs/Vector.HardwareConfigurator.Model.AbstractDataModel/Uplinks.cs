// Stand-in for the maker's assembly Vector.HardwareConfigurator.Model.AbstractDataModel: a plain
// replacement holding only what the configuration program calls.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Vector.HardwareConfigurator.Model.AbstractDataModel
{
    /// <summary>A connection from the device to the host, with its filter rules.</summary>
    [XmlInclude(typeof(USBUplink))]
    [XmlInclude(typeof(VectorEthernetUplink))]
    [XmlInclude(typeof(MirrorUplink))]
    public abstract class Uplink
    {
        public bool Enabled { get; set; }

        /// <summary>What the uplink does with frames no rule matches: pass (true) or drop.</summary>
        public bool SparePassFilter { get; set; } = true;

        /// <summary>The rules, in priority order.</summary>
        [XmlArrayItem("And")]
        public List<And> Filters { get; set; } = new List<And>();

        internal virtual void ResolveChannels(List<EthChannel> channels)
        {
        }
    }

    /// <summary>The uplink over the device's USB port.</summary>
    public class USBUplink : Uplink
    {
    }

    /// <summary>An uplink over Ethernet channels of the device.</summary>
    public class VectorEthernetUplink : Uplink
    {
        /// <summary>Unique ids of the channels, separated by spaces.</summary>
        public string EthChannelRefs { get; set; }

        /// <summary>The channels <see cref="EthChannelRefs"/> names, once references are resolved.</summary>
        [XmlIgnore]
        public IEnumerable<EthChannel> EthChannels { get; set; } = Enumerable.Empty<EthChannel>();

        internal override void ResolveChannels(List<EthChannel> channels)
        {
            string[] refs = (EthChannelRefs ?? "").Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            EthChannels = refs.Select(r => channels.FirstOrDefault(c => c.UniqueID == r)).Where(c => c != null).ToList();
        }
    }

    /// <summary>An uplink that mirrors the traffic onto one Ethernet channel.</summary>
    public class MirrorUplink : Uplink
    {
        public string EthChannelRef { get; set; }

        /// <summary>The channel <see cref="EthChannelRef"/> names, once references are resolved.</summary>
        [XmlIgnore]
        public EthChannel EthChannel { get; set; }

        internal override void ResolveChannels(List<EthChannel> channels)
        {
            EthChannel = channels.FirstOrDefault(c => c.UniqueID == EthChannelRef);
        }
    }

    /// <summary>Base of the conditions of a filter rule.</summary>
    [XmlInclude(typeof(Or))]
    [XmlInclude(typeof(Equal))]
    public abstract class FilterOperatorBase
    {
    }

    /// <summary>A filter rule: matches when all its conditions match; then passes or drops.</summary>
    public class And
    {
        [XmlAttribute]
        public bool PassFilter { get; set; }

        [XmlArrayItem(typeof(Or))]
        [XmlArrayItem(typeof(Equal))]
        public List<FilterOperatorBase> FilterOperators { get; set; } = new List<FilterOperatorBase>();
    }

    /// <summary>Matches frames of any of the ports.</summary>
    public class Or : FilterOperatorBase
    {
        [XmlArrayItem("PortReference")]
        public List<PortReference> Ports { get; set; } = new List<PortReference>();
    }

    /// <summary>
    /// Matches frames whose field (a FilterType name) has the value, under the mask or, for IP
    /// addresses, the prefix length.
    /// </summary>
    public class Equal : FilterOperatorBase
    {
        [XmlAttribute]
        public string Field { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public string Mask { get; set; }

        public ushort? Prefix { get; set; }
    }

    /// <summary>Names a port by its unique id.</summary>
    public class PortReference
    {
        [XmlAttribute]
        public string PortRef { get; set; }
    }
}
