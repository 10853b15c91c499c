/*
 * Wraps an Uplink model for selection and display. It gives two text forms of the port list: a
 * PortsInfo summary in brackets, and a MyPorts value separated by semicolons that a property grid
 * shows read-only under General.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel
{
    public class UplinkViewModel : SelectableViewModel
    {
        public Uplink Uplink
        {
            // The model is stored in the base, so a Model of any other type reads as null here.
            get => Model as Uplink;
            set => Model = value;
        }

        public UplinkViewModel(Uplink uplink, ISelectionService selectionService) : base(selectionService)
        {
            Uplink = uplink;
        }

        public string PortsInfo
        {
            get
            {
                // A port name takes precedence over the ID list: name "Eth1" gives "[Eth1]", and
                // otherwise IDs 1, 2 and 3 give "[1,2,3]".
                if (Uplink.PortName != null)
                {
                    return $"[{Uplink.PortName}]";
                }
                else if (Uplink == null || Uplink.PortIDs.Count == 0)
                {
                    return string.Empty;
                }
                else
                {
                    // Aggregate needs at least one element, and the empty case has already
                    // returned.
                    return "[" + Uplink.PortIDs.Select(id => id.ToString()).Aggregate((s1, s2) => s1 + "," + s2) + "]";
                }
            }
        }

        [Category("General")]
        [DisplayName("Port Number(s)")]
        [ReadOnly(true)]
        [Display(Order = 3)]
        public string MyPorts
        {
            get
            {
                if (Uplink == null)
                {
                    return string.Empty;
                }
                else
                {
                    var result = "";
                    var sep = "";

                    // Null IDs are skipped and the rest are joined with "; ", so IDs 1, null and 3
                    // give "1; 3".
                    foreach (var id in Uplink.PortIDs)
                    {
                        if (id != null)
                        {
                            result += sep + id;
                            sep = "; ";
                        }
                    }

                    return result;
                }
            }
        }
    }
}
