using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using System;
using System.Collections.Generic;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    /// <summary>
    /// Interface for a class which manages the <see cref="Network" /> and its elements.
    /// </summary>
    public interface ILayoutService
    {
        /// <summary>
        /// Upper limit for segments; MaxAvailableSegmentsChanged signals when it changes.
        /// </summary>
        int MaxAvailableSegments { get; }

        /// <summary>
        /// Upper limit for virtual ports; MaxAvailableVirtualPortsChanged signals when it changes.
        /// </summary>
        int MaxAvailableVirtualPorts { get; }

        /// <summary>
        /// Gets the max vlan count.
        /// </summary>
        /// <value>
        /// The max vlan count.
        /// </value>
        int MaxAvailableVLANs { get; }

        /// <summary>
        /// Read-only views of the managed elements. Changes go through the Add and Remove methods
        /// so that the matching events are raised.
        /// </summary>
        IEnumerable<Network> Networks { get; }

        IEnumerable<Segment> Segments { get; }

        IEnumerable<Port> Ports { get; }

        /// <summary>
        /// Current segment count, compared against MaxAvailableSegments.
        /// </summary>
        int SegmentsCount();

        /// <summary>
        /// Current physical port count.
        /// </summary>
        int PhysicalPortsCount();

        /// <summary>
        /// Current virtual port count, compared against MaxAvailableVirtualPorts.
        /// </summary>
        int VirtualPortsCount();

        /// <summary>
        /// Gets the vlan count.
        /// </summary>
        /// <value>
        /// The vlan count.
        /// </value>
        int VLANsCount { get; }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        void Reset();

        /// <summary>
        /// Removes the specified network.
        /// </summary>
        /// <param name="network">The network.</param>
        void RemoveNetwork(Network network);

        /// <summary>
        /// Adds the specified segment.
        /// </summary>
        /// <param name="segment">The segment.</param>
        /// <param name="network">The network.</param>
        bool AddSegment(Segment segment, Network network);

        /// <summary>
        /// Removes the specified segment.
        /// </summary>
        /// <param name="segment">The segment.</param>
        void RemoveSegment(Segment segment);

        /// <summary>
        /// Adds a port.
        /// </summary>
        /// <param name="vp">The virtual port.</param>
        /// <param name="segment">The segment.</param>
        bool AddPort(VirtualPort vp, Segment segment);

        /// <summary>
        /// Adds a port.
        /// </summary>
        /// <param name="pp">The physical port.</param>
        /// <param name="segment">The segment.</param>
        bool AddPort(PhysicalPort pp, Segment segment, bool forceAdd = false);

        /// <summary>
        /// Removes a port.
        /// </summary>
        /// <param name="port">The port.</param>
        void RemovePort(Port port);

        /// <summary>
        /// Selects the next selectable model.
        /// </summary>
        void SelectNextModel();

        /// <summary>
        /// Selects the previous selectable model.
        /// </summary>
        void SelectPreviousModel();

        /// <summary>
        /// Selects a model, that is close to the model which is selected, and will be deleted.
        /// By this the user can work continuously.
        /// </summary>
        /// <param name="model">The model, which will be deleted.</param>
        void SelectBeforeDelete(ISelectableModel model);

        /// <summary>
        /// Occurs when [network added].
        /// </summary>
        event EventHandler<Network> NetworkAdded;

        /// <summary>
        /// Occurs when [network removed].
        /// </summary>
        event EventHandler<Network> NetworkRemoved;

        /// <summary>
        /// Occurs when [segment added].
        /// </summary>
        event EventHandler<Segment> SegmentAdded;

        /// <summary>
        /// Occurs when [segment removed].
        /// </summary>
        event EventHandler<Segment> SegmentRemoved;

        /// <summary>
        /// Raised for both physical and virtual ports, since both derive from Port.
        /// </summary>
        event EventHandler<Port> PortAdded;

        event EventHandler<Port> PortRemoved;

        /// <summary>
        /// Raised when a limit changes, for example when the hardware changes, so that views can
        /// re-enable or disable their add actions.
        /// </summary>
        event EventHandler MaxAvailableSegmentsChanged;

        event EventHandler MaxAvailableVirtualPortsChanged;

        event EventHandler MaxAvailablePhysicalPortsChanged;
    }
}
