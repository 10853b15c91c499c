// Stand-in for the maker's assembly Vector.HardwareConfigurator.Plugins: a plain replacement written from the
// callers in part 001, not the maker's code.
using System;
using System.Collections.Generic;
using System.Linq;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.Networkinterfaces.ConfigData.Device;
using Vector.Networkinterfaces.ConfigData.Eth;
using Vector.Networkinterfaces.ConfigData.Filter;
using Vector.Networkinterfaces.ConfigData.Uplink;

namespace Vector.HardwareConfigurator.Plugins.CommonImplementations
{
    /// <summary>
    /// A variant described by its channels, uplinks and limits; checks a device configuration against them.
    /// </summary>
    public class CommonHwVariant : IHWVariant
    {
        /// <summary>
        /// Bytes a compared field takes in the device's filter memory; a field type not listed here (other than
        /// Direction and Port, which take none) is not supported by the device's filters.
        /// </summary>
        public static readonly IDictionary<FieldType, int> FIELD_TYPE_TO_BYTE_COUNT = new Dictionary<FieldType, int>
        {
            { FieldType.VlanId, 2 },
            { FieldType.DestinationMac, 6 },
            { FieldType.SourceMac, 6 },
            { FieldType.EtherType, 2 },
            { FieldType.DestinationIp, 4 },
            { FieldType.SourceIp, 4 },
            { FieldType.DestinationIpPair, 8 },
            { FieldType.SourceIpPair, 8 },
            { FieldType.VanDongenId, 1 },
            { FieldType.EtherTypeDataContainer, 2 },
        };

        public CommonHwVariant(List<IChannel> channels)
        {
            Channels = channels;
        }

        /// <summary>Main hardware revisions (first item of each revision pair) this variant covers.</summary>
        public List<uint> Revisions { get; set; } = new List<uint>();
        public int MaxFilterBlocksPerUplink { get; set; }

        public bool CanUseRelays { get; set; }
        public List<IChannel> Channels { get; }
        public int? NumberOfPhysicalPortsPerDevice { get; set; }
        public int? NumberOfVirtualPortsPerDevice { get; set; }
        public int? NumberOfPhysicalPortsPerSegment { get; set; }
        public int? NumberOfVirtualPortsPerSegment { get; set; }
        public int? NumberOfSegmentsPerDevice { get; set; }
        public int? NumberOfVLANsPerDevice { get; set; }
        public List<int> PortWithoutTwinkle { get; set; } = new List<int>();
        public bool SupportsLink { get; set; }
        public bool SupportsSwitch { get; set; }
        public bool SupportsVLAN { get; set; }
        public IEnumerable<IUplink> Uplinks { get; set; } = new List<IUplink>();

        internal bool FitsRevision(List<Tuple<uint, uint>> revision)
        {
            return revision != null && revision.Any() && revision.All(r => Revisions.Contains(r.Item1));
        }

        /// <summary>
        /// What of the configuration this variant cannot hold: limits, ports, speeds and uplinks (Invalid), and
        /// what its filters cannot do (the Filter… kinds).
        /// </summary>
        public IEnumerable<ValidationError> Validate(Config config)
        {
            var errors = new List<ValidationError>();
            var segments = config.Networks.SelectMany(n => n.Segments).ToList();
            var physicalRefs = new HashSet<string>(config.Channels.Where(c => c.PortRef != "").Select(c => c.PortRef));
            var allPortRefs = new HashSet<string>(segments.SelectMany(s => s.Ports).Select(p => p.UniqueId));

            void Invalid(string text) => errors.Add(new ValidationError(ValidationErrorType.Invalid, text));
            void CheckLimit(string what, int count, int? max)
            {
                if (max.HasValue && count > max.Value)
                {
                    Invalid($"{what}: {count} configured, the device holds {max.Value}.");
                }
            }

            CheckLimit("Segments", segments.Count, NumberOfSegmentsPerDevice);
            CheckLimit("Physical ports", physicalRefs.Count, NumberOfPhysicalPortsPerDevice);
            CheckLimit("Virtual ports", allPortRefs.Count(r => !physicalRefs.Contains(r)), NumberOfVirtualPortsPerDevice);
            CheckLimit("VLANs", config.Networks.Sum(n => n.Vlans.Count), SupportsVLAN ? NumberOfVLANsPerDevice : 0);
            foreach (var segment in segments)
            {
                bool isSwitch = segment.SegmentType == (int)SegmentEnumType.Switch;
                if (isSwitch ? !SupportsSwitch : !SupportsLink)
                {
                    Invalid($"Segment '{segment.Name}': the device has no {(isSwitch ? "switch" : "direct link")}.");
                }
                int physical = segment.Ports.Count(p => physicalRefs.Contains(p.UniqueId));
                CheckLimit($"Physical ports of segment '{segment.Name}'", physical, NumberOfPhysicalPortsPerSegment);
                CheckLimit($"Virtual ports of segment '{segment.Name}'", segment.Ports.Count - physical, NumberOfVirtualPortsPerSegment);
            }

            foreach (var channel in config.Channels.Where(c => c.PortRef != ""))
            {
                IChannel deviceChannel = Channels.FirstOrDefault(c => c.PortID == channel.PhysicalPortNumber - 1 && c.AssignableToNetwork);
                var speed = (Speed)channel.Speed;
                if (deviceChannel == null)
                {
                    Invalid($"Port {channel.PhysicalPortNumber} does not exist on the device.");
                }
                else if (speed != Speed.RsAuto && !deviceChannel.PHYs.Any(phy => phy.Speeds.Contains(speed)))
                {
                    Invalid($"Port {channel.PhysicalPortNumber} does not support the speed {speed}.");
                }
            }

            foreach (var uplink in config.Uplinks)
            {
                ValidateUplink(config, uplink, allPortRefs, errors);
            }
            return errors;
        }

        private void ValidateUplink(Config config, UplinkConfig uplink, HashSet<string> allPortRefs, List<ValidationError> errors)
        {
            var type = (UplinkType)uplink.Type;
            var portIds = uplink.EthChannelRefs
                .Select(r => config.Channels.FirstOrDefault(c => c.UniqueId == r))
                .Select(c => c == null ? (int?)null : (int)c.PhysicalPortNumber - 1)
                .DefaultIfEmpty(null);
            foreach (int? portId in portIds)
            {
                if (!Uplinks.Any(u => u.PortID == portId && u.AllowedUplinks.Contains(type)))
                {
                    errors.Add(new ValidationError(ValidationErrorType.Invalid,
                        $"The device has no {type} uplink" + (portId.HasValue ? $" on port {portId + 1}." : ".")));
                }
            }

            if (uplink.Filters.Count > MaxFilterBlocksPerUplink)
            {
                errors.Add(new ValidationError(ValidationErrorType.FilterTooManyBlocks,
                    $"{type} uplink: {uplink.Filters.Count} filters, the device holds {MaxFilterBlocksPerUplink}."));
            }

            for (int i = 0; i < uplink.Filters.Count; i++)
            {
                FilterBlock block = uplink.Filters[i];
                var portSets = block.Conditions.Where(c => c.ConditionCase == FilterCondition.ConditionOneofCase.Ports).Select(c => c.Ports).ToList();
                if (portSets.Count > 1)
                {
                    errors.Add(new ValidationError(ValidationErrorType.FilterTooManyOrCondition, $"{type} uplink, filter {i + 1}: more than one port list."));
                }
                if (portSets.SelectMany(p => p.PortRefs).Any(r => !allPortRefs.Contains(r)))
                {
                    errors.Add(new ValidationError(ValidationErrorType.FilterPortsNotSupported, $"{type} uplink, filter {i + 1}: a filtered port is not in the layout."));
                }
                foreach (var match in block.Conditions.Where(c => c.ConditionCase == FilterCondition.ConditionOneofCase.Match).Select(c => c.Match))
                {
                    var fieldType = (FieldType)match.FieldType;
                    if (fieldType != FieldType.Direction && !FIELD_TYPE_TO_BYTE_COUNT.ContainsKey(fieldType))
                    {
                        errors.Add(new ValidationError(ValidationErrorType.FilterValueNotSupported, $"{type} uplink, filter {i + 1}: the device cannot filter on {match.Field}."));
                    }
                }
                if (uplink.Filters.Take(i).Contains(block))
                {
                    errors.Add(new ValidationError(ValidationErrorType.FilterDuplicate, $"{type} uplink, filter {i + 1}: same as an earlier filter."));
                }
            }
        }
    }
}
