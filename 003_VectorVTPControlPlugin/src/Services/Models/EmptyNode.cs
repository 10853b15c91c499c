/*
 * Tree node built from a name alone, with no info or children, and always shown with the error
 * icon. As with the other nodes, a Name change is re-raised as a DeviceName change.
 */
using System.Windows.Media.Imaging;

namespace Vector.VTP.ControlPlugin.Services.Models
{
    public class EmptyNode : TreeNode
    {
        public EmptyNode(string name)
            : base(name)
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
                // A fresh BitmapImage of the error resource is created on every read.
                return new BitmapImage(new System.Uri("pack://application:,,,/Vector.VTP.ControlPlugin;component/Resources/Error_16.png"));
            }
        }
    }
}
