// Stand-in for the maker's assembly Vector.HardwareConfigurator.Plugins: a plain replacement written from the
// callers in part 001 (device types and variants the configurator edits for), not the maker's code.
using System;
using System.Collections.Generic;
using Vector.Networkinterfaces.ConfigData.Device;
using Vector.Networkinterfaces.ConfigData.Eth;
using Vector.Networkinterfaces.ConfigData.Uplink;

namespace Vector.HardwareConfigurator.Plugins
{
    /// <summary>
    /// A device type (product group) known to the plug-ins.
    /// </summary>
    public interface IHWType
    {
    }

    /// <summary>
    /// One variant of a device type: its channels, uplinks and limits, and the check of a device
    /// configuration against them.
    /// </summary>
    public interface IHWVariant
    {
        bool CanUseRelays { get; }
        List<IChannel> Channels { get; }
        int? NumberOfPhysicalPortsPerDevice { get; }
        int? NumberOfVirtualPortsPerDevice { get; }
        int? NumberOfPhysicalPortsPerSegment { get; }
        int? NumberOfVirtualPortsPerSegment { get; }
        int? NumberOfSegmentsPerDevice { get; }
        int? NumberOfVLANsPerDevice { get; }
        /// <summary>Zero-based port ids whose LED cannot be made to twinkle.</summary>
        List<int> PortWithoutTwinkle { get; }
        bool SupportsLink { get; }
        bool SupportsSwitch { get; }
        bool SupportsVLAN { get; }
        IEnumerable<IUplink> Uplinks { get; }

        IEnumerable<ValidationError> Validate(Config config);
    }

    /// <summary>
    /// One Ethernet channel (port) of a variant.
    /// </summary>
    public interface IChannel
    {
        /// <summary>Zero-based port id.</summary>
        int PortID { get; }
        string Name { get; }
        bool AssignableToNetwork { get; }
        List<IPHY> PHYs { get; }
    }

    /// <summary>
    /// One PHY behind a channel, with its connector and speeds.
    /// </summary>
    public interface IPHY
    {
        PhyType PhyType { get; }
        Connector ConnectorReal { get; }
        List<Speed> Speeds { get; }
        bool LegacyMode { get; }
    }

    /// <summary>
    /// One uplink of a variant; PortID is null for an uplink without an Ethernet port (USB).
    /// </summary>
    public interface IUplink
    {
        int? PortID { get; }
        string PortName { get; }
        List<UplinkType> AllowedUplinks { get; }
    }

    public interface IPluginApiService
    {
        IHWType GetHWType(string hwTypeName);
        /// <summary>The variant of the type that matches the hardware revision, or null.</summary>
        IHWVariant GetHWVariant(string hwTypeName, List<Tuple<uint, uint>> revision);
        IEnumerable<IHWVariant> GetHWVariants(string hwTypeName);
    }

    /// <summary>
    /// Kind of a PHY: automotive (BroadR-Reach, fixed speeds with a clock role), standard (RJ45 with
    /// auto-negotiation), or none (a connector without a PHY of its own).
    /// </summary>
    public enum PhyType
    {
        None,
        ethernet,
        rs,
    }
}
