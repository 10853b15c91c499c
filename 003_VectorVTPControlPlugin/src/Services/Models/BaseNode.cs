/*
 * Tree node that takes a child collection and is always shown with a fixed board icon. Its
 * constructor hands the name, info and children to the base node, then subscribes to its own
 * property changes so that a Name change also raises DeviceName.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Vector.VTP.ControlPlugin.Services.Models
{
    public class BaseNode : TreeNode
    {
        public BaseNode(string name, ref TreeNodeInfo info, ref ObservableCollection<object> children)
            : base(name, ref info, ref children)
        {
            PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnPropertyChanged);
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "Name")
            {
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
                // A new BitmapImage is created from the packed resource on every read of this
                // property.
                return new BitmapImage(new System.Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/Board_16.png"));
            }
        }
    }
}
