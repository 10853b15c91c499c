// Stand-in for the maker's assembly Vector.HardwareConfigurator.Model: a plain replacement written from the
// callers in part 001 (the abstract configuration to and from the device's GPB configuration), not the maker's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Model.Utils;
using Vector.HardwareConfigurator.Plugins;
using Vector.Networkinterfaces.ConfigData.Device;
using Vector.Networkinterfaces.ConfigData.Filter;
using Vector.Networkinterfaces.ConfigData.Uplink;
using Eth = Vector.Networkinterfaces.ConfigData.Eth;
using Gpb = Vector.Networkinterfaces.ConfigData.Switch;

namespace Vector.HardwareConfigurator.Model
{
    public interface ITransformerService
    {
        HardwareConfiguration TransformToAbstractConfiguration(Config config, XL_HWTYPE hwType);
        List<Config> TransformToGpbConfigurations(HardwareConfiguration configuration);
    }

    /// <summary>
    /// Turns an abstract configuration into the GPB configurations of its devices, and a device's GPB
    /// configuration back into an abstract one.
    /// </summary>
    public class TransformerService : ITransformerService
    {
        #region abstract -> GPB

        /// <summary>
        /// One GPB configuration per device configuration; each holds the channels and uplinks of its device and
        /// all networks.
        /// </summary>
        public List<Config> TransformToGpbConfigurations(HardwareConfiguration configuration)
        {
            var networks = configuration.AbstractEthernetConfigurations.Select(ToGpb).ToList();
            var configs = new List<Config>();
            foreach (VectorInterfaceConfiguration device in configuration.VectorInterfaceConfigurations)
            {
                var config = new Config
                {
                    HwType = device.GetType().Name,
                    HwIndex = device.HwIndex,
                    SerialNumber = device.SerialNumber,
                    ArticleNumber = device.ArticleNumber,
                };
                config.Channels.AddRange(device.EthernetConfiguration?.EthChannels.EmptyIfNull().Select(ToGpb) ?? Enumerable.Empty<Eth.Channel>());
                config.Networks.AddRange(networks.Select(n => n.Clone()));
                config.Uplinks.AddRange(device.Uplinks.EmptyIfNull().Select(ToGpb));
                configs.Add(config);
            }
            return configs;
        }

        private static Eth.Channel ToGpb(EthChannel channel)
        {
            var result = new Eth.Channel
            {
                UniqueId = channel.UniqueID ?? "",
                PhysicalPortNumber = channel.PhysicalPortNumber,
                PortRef = channel.PortRef ?? "",
                Speed = (int)channel.Speed.Convert(),
                Connector = (int)channel.Connector.Convert(),
                LegacyMode = channel.LegacyMode,
            };
            if (channel.MasterSlave.HasValue)
            {
                result.MasterSlave = (int)channel.MasterSlave.Value;
            }
            result.AutoNegotiation.AddRange(channel.AutoNegotiationCapabilities.EmptyIfNull().Select(c => (int)c));
            return result;
        }

        private static Gpb.Network ToGpb(AbstractEthernetConfiguration network)
        {
            var result = new Gpb.Network { Name = network.NetworkName ?? "" };
            result.Segments.AddRange(network.Segments.EmptyIfNull().Select(ToGpb));
            result.Vlans.AddRange(network.VLANs.EmptyIfNull().Select(v => new Gpb.Vlan { UniqueId = v.UniqueId ?? "", Name = v.Name ?? "", VlanId = v.VLANId }));
            return result;
        }

        private static Gpb.Segment ToGpb(Segment segment)
        {
            var result = new Gpb.Segment
            {
                Name = segment.Name ?? "",
                SegmentType = (int)segment.SegmentType,
                LinkTransparency = segment.LinkTransparency,
                LtMasterSlave = (int)segment.LTMasterSlave,
                LtMasterPortRef = segment.LTMasterPortRef ?? "",
                ForwardGptp = segment.ForwardGPTP,
                PowerOnState = (int)segment.PowerOnState,
                PowerOffState = (int)segment.PowerOffState,
                FrameForwardType = (int)segment.SwitchFrameForwardType,
            };
            result.Ports.AddRange(segment.Ports.EmptyIfNull().Select(ToGpb));
            return result;
        }

        private static Gpb.Port ToGpb(Port port)
        {
            var result = new Gpb.Port
            {
                UniqueId = port.UniqueId ?? "",
                Name = port.Name ?? "",
                HasEgress = port.EgressVLANConfiguration != null,
                EgressUntag = port.EgressVLANConfiguration?.EgressUntag ?? false,
                EgressUntagCount = port.EgressVLANConfiguration?.EgressUntagCount ?? 0,
                IngressVlanRef = port.IngressVLANConfiguration?.VLANRef ?? "",
                TagOnlyIfUntagged = port.IngressVLANConfiguration?.TagOnlyIfUntagged ?? false,
                HasMemberships = port.VLANMemberships != null,
            };
            result.VlanRefs.AddRange(port.VLANMemberships.EmptyIfNull().Select(m => m.VLANRef ?? ""));
            return result;
        }

        private static UplinkConfig ToGpb(AbstractDataModel.Uplink uplink)
        {
            var result = new UplinkConfig { Enabled = uplink.Enabled, SparePassFilter = uplink.SparePassFilter };
            switch (uplink)
            {
                case USBUplink _:
                    result.Type = (int)UplinkType.USB;
                    break;
                case VectorEthernetUplink ethernet:
                    result.Type = (int)UplinkType.EthMaster;
                    result.EthChannelRefs.AddRange((ethernet.EthChannelRefs ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                    break;
                case MirrorUplink mirror:
                    result.Type = (int)UplinkType.Mirror;
                    if (!string.IsNullOrEmpty(mirror.EthChannelRef))
                    {
                        result.EthChannelRefs.Add(mirror.EthChannelRef);
                    }
                    break;
            }
            result.Filters.AddRange(uplink.Filters.EmptyIfNull().Select(ToGpb));
            return result;
        }

        private static FilterBlock ToGpb(And and)
        {
            var result = new FilterBlock { Pass = and.PassFilter };
            foreach (FilterOperatorBase filterOperator in and.FilterOperators.EmptyIfNull())
            {
                switch (filterOperator)
                {
                    case Or or:
                        var ports = new PortSet();
                        ports.PortRefs.AddRange(or.Ports.Select(p => p.PortRef ?? ""));
                        result.Conditions.Add(new FilterCondition { Ports = ports });
                        break;
                    case Equal equal:
                        var match = new FieldMatch { Field = equal.Field ?? "", Value = equal.Value ?? "", Mask = equal.Mask ?? "" };
                        if (equal.Prefix.HasValue)
                        {
                            match.Prefix = equal.Prefix.Value;
                        }
                        match.FieldType = Enum.TryParse(equal.Field, out FilterType filterType)
                            ? (int)EnumMapping.Convert(filterType, equal.Value + (equal.Prefix.HasValue ? "/" + equal.Prefix : ""))
                            : (int)FieldType.Unknown;
                        result.Conditions.Add(new FilterCondition { Match = match });
                        break;
                }
            }
            return result;
        }

        #endregion

        #region GPB -> abstract

        /// <summary>
        /// The abstract configuration of a device of the given type; throws InvalidOperationException for the
        /// configuration of another device type.
        /// </summary>
        public HardwareConfiguration TransformToAbstractConfiguration(Config config, XL_HWTYPE hwType)
        {
            if (config.HwType != "" && config.HwType != hwType.ToString())
            {
                throw new InvalidOperationException($"The configuration is one of a {config.HwType}, not of a {hwType}.");
            }

            var configuration = new HardwareConfiguration();
            configuration.Configurations.AddRange(config.Networks.Select(ToAbstract));

            VectorInterfaceConfiguration device = DynamicVNCreator.CreateInstance(hwType.ToString());
            device.HwIndex = config.HwIndex;
            device.SerialNumber = config.SerialNumber;
            device.ArticleNumber = config.ArticleNumber;
            device.EthernetConfiguration.EthChannels.AddRange(config.Channels.Select(ToAbstract));
            device.Uplinks.AddRange(config.Uplinks.Select(ToAbstract));
            configuration.Configurations.Add(device);

            configuration.ResolveReferences();
            return configuration;
        }

        private static string NullIfEmpty(string reference)
        {
            return reference == "" ? null : reference;
        }

        private static EthChannel ToAbstract(Eth.Channel channel)
        {
            return new EthChannel
            {
                UniqueID = NullIfEmpty(channel.UniqueId),
                PhysicalPortNumber = (ushort)channel.PhysicalPortNumber,
                PortRef = NullIfEmpty(channel.PortRef),
                Speed = ((Eth.Speed)channel.Speed).Convert(),
                Connector = ((Eth.Connector)channel.Connector).Convert(),
                MasterSlave = channel.HasMasterSlave ? (BrClockType?)channel.MasterSlave : null,
                AutoNegotiationCapabilities = channel.AutoNegotiation.Select(c => (AutoNegotiationCapability)c).ToList(),
                LegacyMode = channel.LegacyMode,
            };
        }

        private static AbstractEthernetConfiguration ToAbstract(Gpb.Network network)
        {
            return new AbstractEthernetConfiguration
            {
                NetworkName = network.Name,
                Segments = network.Segments.Select(ToAbstract).ToList(),
                VLANs = network.Vlans.Count == 0 ? null
                    : network.Vlans.Select(v => new VLAN { UniqueId = NullIfEmpty(v.UniqueId), Name = v.Name, VLANId = (ushort)v.VlanId }).ToList(),
            };
        }

        private static Segment ToAbstract(Gpb.Segment segment)
        {
            return new Segment
            {
                Name = segment.Name,
                SegmentType = (SegmentEnumType)segment.SegmentType,
                LinkTransparency = segment.LinkTransparency,
                LTMasterSlave = (LTMasterSlaveSelectionType)segment.LtMasterSlave,
                LTMasterPortRef = NullIfEmpty(segment.LtMasterPortRef),
                ForwardGPTP = segment.ForwardGptp,
                PowerOnState = (RelayPowerMode)segment.PowerOnState,
                PowerOffState = (RelayPowerMode)segment.PowerOffState,
                SwitchFrameForwardType = (FrameForwardType)segment.FrameForwardType,
                Ports = segment.Ports.Select(ToAbstract).ToList(),
            };
        }

        private static Port ToAbstract(Gpb.Port port)
        {
            return new Port
            {
                UniqueId = NullIfEmpty(port.UniqueId),
                Name = port.Name,
                EgressVLANConfiguration = port.HasEgress
                    ? new EgressVLANConfiguration { EgressUntag = port.EgressUntag, EgressUntagCount = port.EgressUntagCount }
                    : null,
                IngressVLANConfiguration = port.IngressVlanRef == "" ? null
                    : new IngressVLANConfiguration { VLANRef = port.IngressVlanRef, TagOnlyIfUntagged = port.TagOnlyIfUntagged },
                VLANMemberships = port.HasMemberships
                    ? port.VlanRefs.Select(r => new VLANMembership { VLANRef = NullIfEmpty(r) }).ToList()
                    : null,
            };
        }

        private static AbstractDataModel.Uplink ToAbstract(UplinkConfig uplink)
        {
            AbstractDataModel.Uplink result;
            switch ((UplinkType)uplink.Type)
            {
                case UplinkType.EthMaster:
                    result = new VectorEthernetUplink { EthChannelRefs = string.Join(" ", uplink.EthChannelRefs) };
                    break;
                case UplinkType.Mirror:
                    result = new MirrorUplink { EthChannelRef = uplink.EthChannelRefs.FirstOrDefault() };
                    break;
                default:
                    result = new USBUplink();
                    break;
            }
            result.Enabled = uplink.Enabled;
            result.SparePassFilter = uplink.SparePassFilter;
            result.Filters = uplink.Filters.Select(ToAbstract).ToList();
            return result;
        }

        private static And ToAbstract(FilterBlock block)
        {
            var and = new And { PassFilter = block.Pass };
            foreach (FilterCondition condition in block.Conditions)
            {
                if (condition.ConditionCase == FilterCondition.ConditionOneofCase.Ports)
                {
                    and.FilterOperators.Add(new Or { Ports = condition.Ports.PortRefs.Select(r => new PortReference { PortRef = r }).ToList() });
                }
                else if (condition.ConditionCase == FilterCondition.ConditionOneofCase.Match)
                {
                    FieldMatch match = condition.Match;
                    and.FilterOperators.Add(new Equal
                    {
                        Field = match.Field,
                        Value = match.Value,
                        Mask = NullIfEmpty(match.Mask),
                        Prefix = match.HasPrefix ? (ushort?)match.Prefix : null,
                    });
                }
            }
            return and;
        }

        #endregion
    }
}
