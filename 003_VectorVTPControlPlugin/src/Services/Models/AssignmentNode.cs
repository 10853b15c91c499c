/*
 * Tree node for one application assignment on a channel. It holds the bus type, application name
 * and type, and links to its parent channel and hardware nodes. The constructor stores these
 * values and builds the displayed label. It also listens to the node's own PropertyChanged so that
 * a Name change additionally raises DeviceName. The tree shows the plain Name, with an icon chosen
 * by application type.
 */
using System.Windows.Media.Imaging;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.ViewModels;

namespace Vector.VTP.ControlPlugin.Services.Models
{
    public class AssignmentNode : TreeNode
    {
        public uint AssignmentNumber { get; set; }
        public VXlBusType BusType { get; set; }
        public string ApplicationName { get; set; }
        public ApplicationType ApplicationType;
        public ChannelNode ParentChannel { get; set; }
        public HardwareNode ParentHardware { get; set; }

        public AssignmentNode(string name, string appName, VXlBusType busType, ApplicationType appType, ref TreeNodeInfo info, ChannelNode parentChannel, HardwareNode parentHardware, uint assignmentNumber)
            : base(name, ref info)
        {
            this.ApplicationType = appType;
            this.ApplicationName = appName;
            this.BusType = busType;
            this.ParentChannel = parentChannel;
            this.ParentHardware = parentHardware;
            this.AssignmentNumber = assignmentNumber;
            // Label example: name "CAN" with assignment number 2 gives "CAN 2". It is built once
            // here, and the handler below does not rebuild it when Name changes.
            this.DisplayedName = this.Name + " " + this.AssignmentNumber;
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "Name")
            {
                // A Name change is re-announced as DeviceName so bindings on DeviceName refresh
                // too.
                this.OnPropertyChanged("DeviceName");
            }
        }

        public override string TreeNodeName
        {
            get
            {
                return this.Name;
            }
        }

        public override BitmapImage TreeNodeImage
        {
            get
            {
                // The icon follows the application type, not the bus type or the parent channel.
                return Application.GetImageFromType(this.ApplicationType);
            }
        }
    }
}
