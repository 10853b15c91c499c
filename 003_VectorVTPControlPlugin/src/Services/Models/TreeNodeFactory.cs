using System.Collections.ObjectModel;
using Vector.VTP.Control;

namespace Vector.VTP.ControlPlugin.Services.Models
{
    /// <summary>
    /// Creates the nodes of the channel mapping tree with their detail info.
    /// </summary>
    public static class TreeNodeFactory
    {
        /// <summary>
        /// Article and serial numbers are kept as text for the details view; the serial number is
        /// zero-padded to six digits. The topics and children collections are shared with the caller.
        /// </summary>
        public static HardwareNode CreateHardwareNode(string name, uint hwIndex, VXlHwType hwType, uint articleNumber, uint serialNumber,
            string driverVersion, string firmwareVersion, bool isAvailable, ObservableCollection<Topic> topics, ObservableCollection<object> children)
        {
            var info = new TreeNodeInfo { TreeNodeDetails = topics, TreeNodeIndex = hwIndex };
            return new HardwareNode(name, hwType, articleNumber.ToString(), string.Format("{0:D6}", serialNumber),
                driverVersion, firmwareVersion, isAvailable, ref info, ref children);
        }

        public static ChannelNode CreateChannelNode(string name, VXlBusType busType, uint index, string trxName, ulong channelCapabilities,
            ulong busActiveCapabilities, bool isAvailable, ObservableCollection<Topic> topics, ObservableCollection<object> children)
        {
            var info = new TreeNodeInfo { TreeNodeDetails = topics, TreeNodeIndex = index };
            return new ChannelNode(name, busType, index, trxName, channelCapabilities, busActiveCapabilities, isAvailable, ref info, ref children);
        }

        /// <summary>
        /// The parent channel and hardware may be null; the caller sets them once the assignment
        /// is placed in the tree.
        /// </summary>
        public static AssignmentNode CreateAssignmentNode(string name, string appName, VXlBusType busType, ApplicationType appType,
            ObservableCollection<Topic> topics, ChannelNode parentChannel, HardwareNode parentHardware, uint assignmentNumber)
        {
            var info = new TreeNodeInfo { TreeNodeDetails = topics, TreeNodeIndex = assignmentNumber };
            return new AssignmentNode(name, appName, busType, appType, ref info, parentChannel, parentHardware, assignmentNumber);
        }
    }
}
