// Stand-in for the maker's assembly Vector.HardwareConfigurator.Plugins: a plain replacement written from the
// callers in part 001, not the maker's code.
using System;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Model.Utils;
using Vector.Networkinterfaces.ConfigData.Eth;
using Vector.Networkinterfaces.ConfigData.Filter;

namespace Vector.HardwareConfigurator.Plugins
{
    /// <summary>
    /// Maps the values of the abstract configuration to those of the device configuration and back.
    /// </summary>
    public static class EnumMapping
    {
        public static Speed Convert(this SpeedType speed)
        {
            switch (speed)
            {
                case SpeedType.Auto: return Speed.RsAuto;
                case SpeedType.Speed10MB: return Speed.Fdx10;
                case SpeedType.Speed10MB1PPB14: return Speed.Hdx10;
                case SpeedType.Speed100MB: return Speed.Fdx100;
                case SpeedType.Minimum: return Speed.Hdx100;
                case SpeedType.GSbMau: return Speed.Fdx1000;
                case SpeedType.Speed1000MBHalf: return Speed.Hdx1000;
                case SpeedType.Speed1PPb6_G: return Speed.Fdx2500;
                case SpeedType.Speed1PPb5_G: return Speed.Fdx5000;
                case SpeedType.Maximum: return Speed.Fdx10000;
                default: throw new ArgumentOutOfRangeException(nameof(speed), speed, null);
            }
        }

        /// <summary>
        /// The auto-negotiation speeds limited to one speed give that speed.
        /// </summary>
        public static SpeedType Convert(this Speed speed)
        {
            switch (speed)
            {
                case Speed.RsAuto: return SpeedType.Auto;
                case Speed.Fdx10: return SpeedType.Speed10MB;
                case Speed.Hdx10: return SpeedType.Speed10MB1PPB14;
                case Speed.Fdx100:
                case Speed.kRsAutoFDX100: return SpeedType.Speed100MB;
                case Speed.Hdx100: return SpeedType.Minimum;
                case Speed.Fdx1000:
                case Speed.kRsAutoFDX1000: return SpeedType.GSbMau;
                case Speed.Hdx1000: return SpeedType.Speed1000MBHalf;
                case Speed.Fdx2500: return SpeedType.Speed1PPb6_G;
                case Speed.Fdx5000: return SpeedType.Speed1PPb5_G;
                case Speed.Fdx10000: return SpeedType.Maximum;
                default: throw new ArgumentOutOfRangeException(nameof(speed), speed, null);
            }
        }

        public static ConnectorType Convert(this Connector connector)
        {
            switch (connector)
            {
                case Connector.RJ45: return ConnectorType.RJ45;
                case Connector.DSUB: return ConnectorType.DSUB;
                case Connector.BASEBP: return ConnectorType.BASEBP;
                default: throw new ArgumentOutOfRangeException(nameof(connector), connector, null);
            }
        }

        public static Connector Convert(this ConnectorType connector)
        {
            switch (connector)
            {
                case ConnectorType.RJ45: return Connector.RJ45;
                case ConnectorType.DSUB: return Connector.DSUB;
                case ConnectorType.BASEBP: return Connector.BASEBP;
                default: throw new ArgumentOutOfRangeException(nameof(connector), connector, null);
            }
        }

        /// <summary>
        /// The device field a filter property compares; an IP address with a prefix ("10.0.0.0/8") is compared
        /// as an address/mask pair.
        /// </summary>
        public static FieldType Convert(FilterType filterType, string value)
        {
            bool withPrefix = value != null && value.Contains("/");
            switch (filterType)
            {
                case FilterType.VID: return FieldType.VlanId;
                case FilterType.DestMac: return FieldType.DestinationMac;
                case FilterType.SrcMac: return FieldType.SourceMac;
                case FilterType.EtherType: return FieldType.EtherType;
                case FilterType.Direction: return FieldType.Direction;
                case FilterType.Port: return FieldType.Port;
                case FilterType.IPDest: return withPrefix ? FieldType.DestinationIpPair : FieldType.DestinationIp;
                case FilterType.IPSrc: return withPrefix ? FieldType.SourceIpPair : FieldType.SourceIp;
                case FilterType.VanDongenID: return FieldType.VanDongenId;
                case FilterType.EtherTypeDataContainer: return FieldType.EtherTypeDataContainer;
                case FilterType.MacInMacDest: return FieldType.MacInMacDestination;
                case FilterType.MacInMacSrc: return FieldType.MacInMacSource;
                case FilterType.MacInMacVID: return FieldType.MacInMacVlanId;
                default: return FieldType.Unknown;
            }
        }
    }
}
