using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Plugins;
using System;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    /// <summary>
    /// Shared hardware state. Each property has a matching Changed event that listeners use to
    /// refresh.
    /// </summary>
    public interface IHardwareService
    {
        IHWVariant HardwareVariant { get; set; }

        /// <summary>
        /// Index of the selected hardware, paired with HardwareVariant.
        /// </summary>
        int HardwareIndex { get; set; }

        /// <summary>
        /// Configuration that includes all information about the devices and the network including the network-hierarchy
        /// </summary>
        HardwareConfiguration HardwareConfiguration { get; set; }

        event EventHandler HardwareVariantChanged;

        event EventHandler HardwareIndexChanged;

        event EventHandler HardwareConfigurationChanged;
    }
}
