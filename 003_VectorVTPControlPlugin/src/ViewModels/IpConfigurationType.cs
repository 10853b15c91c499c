/*
 * Selects how an IP address is configured: DHCP (0) or manually (1).
 */
namespace Vector.VTP.ControlPlugin.ViewModels
{
    public enum IpConfigurationType
    {
        DHCP = 0,
        Manual = 1
    }
}
