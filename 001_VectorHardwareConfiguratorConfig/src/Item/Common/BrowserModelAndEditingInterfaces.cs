using Vector.HardwareConfigurator.ConfigurationInterface.ViewModel;
using System.Runtime.CompilerServices;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Common
{
    /// <summary>
    /// Ways to resolve a conflict
    /// </summary>
    public enum Resolve
    {
        /// <summary>
        /// Clear
        /// </summary>
        Clear,

        /// <summary>
        /// Ignore
        /// </summary>
        Ignore
    }

    /// <summary>
    /// Act's tabs type
    /// </summary>
    public enum TabType
    {
        /// <summary>
        /// Layout view
        /// </summary>
        LAYOUT,

        /// <summary>
        /// Uplink view
        /// </summary>
		UPLINK
    }

    /// <summary>
    /// Panels of the user interface
    /// </summary>
    public enum UCPanel
    {
        /// <summary>
        /// Segments panel
        /// </summary>
        SEGMENTS,

        /// <summary>
        /// Ports panel
        /// </summary>
        PORTS,

        /// <summary>
        /// Properties panel
        /// </summary>
        PROPERTIES,

        /// <summary>
        /// Filters panel
        /// </summary>
        FILTERS,

        /// <summary>
        /// Logger panel
        /// </summary>
        LOGGER,

        /// <summary>
        /// VLAN panel
        /// </summary>
        VLAN,

        /// <summary>
        /// Mirroring panel
        /// </summary>
        MIRRORING
    }
}
