// Stand-in for the maker's assembly XlDeviceAccess.Contracts: a plain replacement holding only
// what the configuration program calls.
namespace XlDeviceAccess.Contracts
{
    /// <summary>How the host is connected to the device.</summary>
    public enum ConnectionType
    {
        Unknown,
        Usb,
        Ethernet,
    }
}
