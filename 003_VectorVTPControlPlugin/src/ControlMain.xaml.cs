namespace Vector.VTP.ControlPlugin
{
    using System.Windows;
    using System.Windows.Controls;

    using Vector.VTP.ControlPlugin.ViewModels;

    /// <summary>
    /// The "General" tab. Its buttons call the plug-in, which owns the device client.
    /// </summary>
    public partial class ControlMain : UserControl
    {
        private readonly ControlPlugin mPlugin;

        public ControlMain(ControlPlugin plugin)
        {
            mPlugin = plugin;
            InitializeComponent();
        }

        private ControlViewModel ViewModel => (ControlViewModel)DataContext;

        /// <summary>
        /// The shown description follows the device only once the device accepted the new one.
        /// </summary>
        private void UpdateDescription_Click(object sender, RoutedEventArgs e)
        {
            if (mPlugin.UpdateDeviceDescriptionOnDevice(DescriptionTextBox.Text))
            {
                ViewModel.DeviceDescription = DescriptionTextBox.Text;
            }
        }

        private void RestartDevice_Click(object sender, RoutedEventArgs e)
        {
            mPlugin.RestartDevice();
        }

        private void CreateSupportReport_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.CreateSupportReport(mPlugin);
        }
    }
}
