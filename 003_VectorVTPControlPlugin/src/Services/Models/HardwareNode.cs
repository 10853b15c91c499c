using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Vector.VTP.Control;

namespace Vector.VTP.ControlPlugin.Services.Models
{
    /// <summary>
    /// A tree node for one hardware device of the driver configuration. Its children are the
    /// device's channels; its index is the hardware index.
    /// </summary>
    public class HardwareNode : TreeNode
    {
        public VXlHwType HwType { get; set; }
        public string ArticleNumber { get; set; }
        public string SerialNumber { get; set; }
        public string DriverVersion { get; set; }
        public string FirmwareVersion { get; set; }

        public HardwareNode(string name, VXlHwType hwType, string articleNumber, string serialNumber,
            string driverVersion, string firmwareVersion, bool isAvailable,
            ref TreeNodeInfo info, ref ObservableCollection<object> children)
            : base(name, ref info, ref children)
        {
            this.HwType = hwType;
            this.ArticleNumber = articleNumber;
            this.SerialNumber = serialNumber;
            this.DriverVersion = driverVersion;
            this.FirmwareVersion = firmwareVersion;
            this.IsAvailable = isAvailable;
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
                // Hardware that is not connected gets the not-available board icon.
                if (!IsAvailable)
                    return new BitmapImage(new System.Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/BoardNotAvailable_16.png"));
                return new BitmapImage(new System.Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/Board_16.png"));
            }
        }
    }
}
