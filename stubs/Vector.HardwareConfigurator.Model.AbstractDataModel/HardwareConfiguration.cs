// Stand-in for the maker's assembly Vector.HardwareConfigurator.Model.AbstractDataModel: a plain
// replacement holding only what the configuration program calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Vector.HardwareConfigurator.Model.AbstractDataModel
{
    /// <summary>
    /// A whole configuration: one <see cref="AbstractEthernetConfiguration"/> per network and one
    /// <see cref="VectorInterfaceConfiguration"/> for the device. XML-serializable; references
    /// between its objects are kept as *Ref strings, <see cref="ResolveReferences"/> turns them into
    /// objects.
    /// </summary>
    [XmlRoot("HardwareConfiguration")]
    public class HardwareConfiguration
    {
        [XmlAttribute]
        public string Title { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlArray("Configurations")]
        [XmlArrayItem("Configuration")]
        public List<ConfigurationBase> Configurations { get; set; } = new List<ConfigurationBase>();

        [XmlIgnore]
        public IEnumerable<VectorInterfaceConfiguration> VectorInterfaceConfigurations => Configurations.EmptyIfNull().OfType<VectorInterfaceConfiguration>();

        [XmlIgnore]
        public IEnumerable<AbstractEthernetConfiguration> AbstractEthernetConfigurations => Configurations.EmptyIfNull().OfType<AbstractEthernetConfiguration>();

        /// <summary>The port of any network with this unique id, or null.</summary>
        public Port GetPortByRef(string portRef)
        {
            if (portRef == null) { return null; }
            return AbstractEthernetConfigurations
                .SelectMany(n => n.Segments.EmptyIfNull())
                .SelectMany(s => s.Ports.EmptyIfNull())
                .FirstOrDefault(p => p.UniqueId == portRef);
        }

        /// <summary>
        /// Sets the object references from the *Ref strings: a segment's LT master port, a
        /// membership's VLAN (within the port's network), an uplink's Ethernet channels (within the
        /// uplink's device configuration). A reference that names nothing becomes null.
        /// </summary>
        public void ResolveReferences()
        {
            foreach (AbstractEthernetConfiguration network in AbstractEthernetConfigurations)
            {
                Dictionary<string, VLAN> vlans = new Dictionary<string, VLAN>();
                foreach (VLAN vlan in network.VLANs.EmptyIfNull().Where(v => v.UniqueId != null))
                {
                    vlans[vlan.UniqueId] = vlan;
                }

                foreach (Segment segment in network.Segments.EmptyIfNull())
                {
                    segment.LTMasterPort = GetPortByRef(segment.LTMasterPortRef);
                    foreach (VLANMembership membership in segment.Ports.EmptyIfNull().SelectMany(p => p.VLANMemberships.EmptyIfNull()))
                    {
                        membership.Vlan = membership.VLANRef != null && vlans.TryGetValue(membership.VLANRef, out VLAN vlan) ? vlan : null;
                    }
                }
            }

            foreach (VectorInterfaceConfiguration device in VectorInterfaceConfigurations)
            {
                List<EthChannel> channels = device.EthernetConfiguration?.EthChannels.EmptyIfNull().ToList() ?? new List<EthChannel>();
                foreach (Uplink uplink in device.Uplinks.EmptyIfNull())
                {
                    uplink.ResolveChannels(channels);
                }
            }
        }
    }

    /// <summary>Base of the parts of a <see cref="HardwareConfiguration"/>.</summary>
    [XmlInclude(typeof(AbstractEthernetConfiguration))]
    [XmlInclude(typeof(VectorInterfaceConfiguration))]
    [XmlInclude(typeof(VN5640))]
    [XmlInclude(typeof(VN5620))]
    public abstract class ConfigurationBase
    {
    }

    /// <summary>One network: its segments and VLANs.</summary>
    public class AbstractEthernetConfiguration : ConfigurationBase
    {
        [XmlAttribute]
        public string NetworkName { get; set; }

        [XmlArrayItem("Segment")]
        public List<Segment> Segments { get; set; } = new List<Segment>();

        /// <summary>Null when the network has no VLAN.</summary>
        [XmlArrayItem("VLAN")]
        public List<VLAN> VLANs { get; set; }
    }

    /// <summary>
    /// The device part of a configuration. Each device type has its own subclass, whose class name
    /// is the device type's name (see <see cref="DynamicVNCreator"/>).
    /// </summary>
    public abstract class VectorInterfaceConfiguration : ConfigurationBase
    {
        [XmlAttribute]
        public int HwIndex { get; set; }

        [XmlAttribute]
        public uint ArticleNumber { get; set; }

        [XmlAttribute]
        public int SerialNumber { get; set; }

        public EthernetConfiguration EthernetConfiguration { get; set; } = new EthernetConfiguration();

        [XmlArrayItem(typeof(USBUplink))]
        [XmlArrayItem(typeof(VectorEthernetUplink))]
        [XmlArrayItem(typeof(MirrorUplink))]
        public List<Uplink> Uplinks { get; set; } = new List<Uplink>();
    }

    /// <summary>Configuration of a device of type VN5640.</summary>
    public class VN5640 : VectorInterfaceConfiguration
    {
    }

    /// <summary>Configuration of a device of type VN5620.</summary>
    public class VN5620 : VectorInterfaceConfiguration
    {
    }

    /// <summary>Creates the device configuration for a device type name.</summary>
    public static class DynamicVNCreator
    {
        /// <summary>
        /// A new configuration of the subclass named <paramref name="hwTypeName"/>; throws
        /// <see cref="ArgumentException"/> for a name no subclass has.
        /// </summary>
        public static VectorInterfaceConfiguration CreateInstance(string hwTypeName)
        {
            Type type = typeof(VectorInterfaceConfiguration).Assembly.GetTypes()
                .FirstOrDefault(t => !t.IsAbstract && typeof(VectorInterfaceConfiguration).IsAssignableFrom(t) && t.Name == hwTypeName);
            if (type == null)
            {
                throw new ArgumentException("No configuration for hardware type '" + hwTypeName + "'.", nameof(hwTypeName));
            }
            return (VectorInterfaceConfiguration)Activator.CreateInstance(type);
        }
    }

    /// <summary>Sequence helpers of the data model.</summary>
    public static class Helper
    {
        /// <summary>The sequence, or an empty one for null.</summary>
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }
    }
}
