using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using System;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    /// <summary>
    /// Interface for port dictionary services.
    /// </summary>
    public interface IPortDictionaryService
    {
        /// <summary>
        /// Returns the physical port with a specific physical port number.
        /// </summary>
        /// <param name="physicalPortNumber">The physical port number.</param>
        PhysicalPort GetPhysicalPort(int physicalPortNumber);

        /// <summary>
        /// Note to virtual ports: A new port has to be added to its parent segment.
        /// A new physical port has not to be added to a segment!
        /// </summary>
        /// <param name="physicalPort">The physical port.</param>
        bool AddPhysicalPort(PhysicalPort physicalPort);


        /// <summary>
        /// Clears all ports.
        /// </summary>
        void ClearDictionary();


        /// <summary>
        /// Raised for each physical port added to the dictionary.
        /// </summary>
        event EventHandler<PhysicalPort> PortAdded;

        /// <summary>
        /// Raised by ClearDictionary once all ports are removed.
        /// </summary>
        event EventHandler Cleared;

        event EventHandler MaxAvailablePortsChanged;

        #region Properties

        /// <summary>
        /// Highest allowed virtual and physical port counts. MaxAvailablePortsChanged signals when
        /// they change.
        /// </summary>
        int MaxAvailableVirtualPort { get; }

        int MaxAvailablePhysicalPort { get; }
        #endregion

    }
}
