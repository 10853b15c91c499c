/*
 * Plain settings holder for one network adapter: its name, whether DHCP is enabled, and the static
 * address, subnet and gateway text.
 */
namespace Vector.VTP.ControlPlugin.Services.Models
{
    public class AdapterSettings
    {
        public string AdapterName { get; set; }
        public bool EnableDHCP { get; set; }
        public string Address { get; set; }
        public string Subnet { get; set; }
        public string Gateway { get; set; }
    }
}
