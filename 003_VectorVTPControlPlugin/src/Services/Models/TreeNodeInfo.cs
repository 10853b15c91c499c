using System.Collections.ObjectModel;

namespace Vector.VTP.ControlPlugin.Services.Models
{
    /// <summary>
    /// Detail info of a tree node: the topics of the details view and the node's index (the
    /// hardware index for a hardware node, the channel index for a channel node).
    /// </summary>
    public class TreeNodeInfo
    {
        public TreeNodeInfo()
        {
            this.TreeNodeDetails = new ObservableCollection<Topic>();
        }

        public ObservableCollection<Topic> TreeNodeDetails { get; set; }

        public uint TreeNodeIndex { get; set; }
    }
}
