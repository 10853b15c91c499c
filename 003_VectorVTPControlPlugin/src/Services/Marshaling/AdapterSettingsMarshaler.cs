/*
 * Copies the five adapter fields one to one in each direction; only the names differ (DhcpEnabled
 * and EnableDHCP, IpAddress and Address, SubnetMask and Subnet).
 */
namespace Vector.VTP.ControlPlugin.Services.Marshaling
{
    using Vector.VTP.ControlPlugin.Services.Models;

    /// <summary>
    /// Converts adapter settings between the service model and the RPC data class of the device's
    /// ethernet manager.
    /// </summary>
    internal static class AdapterSettingsMarshaler
    {
        public static AdapterSettings ToAdapterSettings(VTPModule.IpAdapterSettings settings)
        {
            // A null input gives null, so a query that returned no settings passes null data on
            // instead of throwing.
            if (settings == null) { return null; }

            return new AdapterSettings
            {
                AdapterName = settings.AdapterName,
                EnableDHCP = settings.DhcpEnabled,
                Address = settings.IpAddress,
                Subnet = settings.SubnetMask,
                Gateway = settings.Gateway
            };
        }

        public static VTPModule.IpAdapterSettings ToIpAdapterSettings(AdapterSettings settings)
        {
            // Null stays null here too; the caller hands the result to the proxy unchanged.
            if (settings == null) { return null; }

            return new VTPModule.IpAdapterSettings
            {
                AdapterName = settings.AdapterName,
                DhcpEnabled = settings.EnableDHCP,
                IpAddress = settings.Address,
                SubnetMask = settings.Subnet,
                Gateway = settings.Gateway
            };
        }
    }
}
