// Stand-in for the maker's assembly Vector.HardwareConfigurator.Model.Utils: a plain replacement
// holding only what the configuration program calls.
using System.ComponentModel;

namespace Vector.HardwareConfigurator.Model.Utils
{
    /// <summary>
    /// Field an uplink filter property compares. The order matters: a filter keeps its properties
    /// sorted by this value. The name is written as the field of a filter rule.
    /// </summary>
    public enum FilterType
    {
        [Description("VLAN ID")]
        VID,
        [Description("Destination MAC")]
        DestMac,
        [Description("Source MAC")]
        SrcMac,
        [Description("EtherType")]
        EtherType,
        [Description("Direction")]
        Direction,
        [Description("Port")]
        Port,
        [Description("Destination IP")]
        IPDest,
        [Description("Source IP")]
        IPSrc,
        [Description("Van Dongen ID")]
        VanDongenID,
        [Description("EtherType (data container)")]
        EtherTypeDataContainer,
        [Description("MAC-in-MAC destination")]
        MacInMacDest,
        [Description("MAC-in-MAC source")]
        MacInMacSrc,
        [Description("MAC-in-MAC VLAN ID")]
        MacInMacVID,
    }

    /// <summary>
    /// State of a segment's relays while the device is powered on or off.
    /// </summary>
    public enum RelayPowerMode
    {
        Disconnected,
        Connected,
    }
}
