using System.Windows.Controls;

namespace Vector.HardwareConfigurator.ConfigurationInterface.View
{
    /// <summary>
    /// Preview of a configuration's layout in the configuration-set dialog; it takes the dialog's
    /// SelectDeviceSetViewModel as DataContext.
    /// </summary>
    public partial class SelectDeviceLayoutView : UserControl
    {
        public SelectDeviceLayoutView()
        {
            InitializeComponent();
        }
    }
}
