using System.Linq;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Model
{
    /// <summary>
    /// The typed overloads to which <see cref="UsePort(Port)"/> dispatches.
    /// </summary>
    public partial class Segment
    {
        /// <summary>
        /// return true if the physical port has been found and used in this segment
        /// </summary>
        internal bool UsePort(PhysicalPort port)
        {
            return port != null && PhysicalPorts.Contains(port);
        }

        /// <summary>
        /// return true if the virtual port has been found and used in this segment; false for null
        /// </summary>
        internal bool UsePort(VirtualPort port)
        {
            return port != null && VirtualPorts.Contains(port);
        }
    }
}
