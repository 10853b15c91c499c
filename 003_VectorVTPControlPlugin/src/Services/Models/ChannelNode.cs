/*
 * Tree node for one channel. It carries the bus type, index, transceiver name, two capability bit
 * masks and an availability flag set at construction. Like the other nodes, it re-raises a Name
 * change as DeviceName. The icon depends on availability first: unavailable channels get the
 * not-available image. Available channels get the default channel image for the listed bus types
 * and the empty-channel image for any other bus type.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.ViewModels;

namespace Vector.VTP.ControlPlugin.Services.Models
{
    public class ChannelNode : TreeNode
    {
        public VXlBusType Type { get; set; }
        public uint Index { get; set; }
        public string TrxName { get; set; }
        public ulong BusActiveCapabilities { get; set; }
        public ulong ChannelCapabilities { get; set; }

        public ChannelNode(string name, VXlBusType type, uint index, string trxName,
            ulong channelCapabilities, ulong busActiveCapabilities, bool isAvailable,
            ref TreeNodeInfo info, ref ObservableCollection<object> children)
            : base(name, ref info, ref children)
        {
            this.Type = type;
            this.Index = index;
            // A null or empty transceiver name is stored as "N/A", so after construction TrxName
            // holds text unless it is later set through its public setter.
            this.TrxName = string.IsNullOrEmpty(trxName) ? "N/A" : trxName;
            this.BusActiveCapabilities = busActiveCapabilities;
            this.ChannelCapabilities = channelCapabilities;
            // Availability is kept on the base node and read by TreeNodeImage below to pick the
            // icon.
            this.IsAvailable = isAvailable;
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "Name")
            {
                // Same re-announcement as on the other nodes, so DeviceName bindings follow Name
                // edits.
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
                // Example: an available Ethernet channel shows ChannelDefault. An available
                // channel whose bus type is not listed shows ChannelEmpty_16. Any unavailable
                // channel shows channelEmptyNotAvailable_16.
                switch (this.Type)
                {
                    case VXlBusType.XlBusTypeCan:
                    case VXlBusType.XlBusTypeLin:
                    case VXlBusType.XlBusTypeFlexray:
                    case VXlBusType.XlBusTypeMost:
                    case VXlBusType.XlBusTypeJ1708:
                    case VXlBusType.XlBusTypeKline:
                    case VXlBusType.XlBusTypeAfdx:
                    case VXlBusType.XlBusTypeEthernet:
                    case VXlBusType.XlBusTypeIo:
                    case VXlBusType.XlBusTypeA429:
                    case VXlBusType.XlBusTypeW11P:
                    case VXlBusType.XlBusTypeGnss:
                    case VXlBusType.XlBusTypeSent:
                        // Availability is tested inside both branches, so the bus type only
                        // matters once the channel is available.
                        if (!IsAvailable)
                            return new BitmapImage(new System.Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/channelEmptyNotAvailable_16.png"));
                        return new BitmapImage(new System.Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/ChannelDefault.png"));
                    default:
                        if (!IsAvailable)
                            return new BitmapImage(new System.Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/channelEmptyNotAvailable_16.png"));
                        return new BitmapImage(new System.Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/ChannelEmpty_16.png"));
                }
            }
        }
    }
}
