namespace Vector.VTP.ControlPlugin
{
    using System.Windows;
    using System.Windows.Controls;

    using Vector.VTP.ControlPlugin.ViewModels;

    /// <summary>
    /// The "Network" tab. Showing and hiding it starts and stops the view model's WLAN polling.
    /// </summary>
    public partial class NetworkSettingsView : UserControl
    {
        public NetworkSettingsView()
        {
            InitializeComponent();
        }

        private NetworkSettingsViewModel ViewModel => (NetworkSettingsViewModel)DataContext;

        private void NetworkSettingsView_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.LoadedCommand.Execute(null);
        }

        private void NetworkSettingsView_Unloaded(object sender, RoutedEventArgs e)
        {
            ViewModel.UnloadedCommand.Execute(null);
        }

        /// <summary>
        /// "Off" is no mode of its own: it switches off the mode that is on.
        /// </summary>
        private void WiFiOff_Checked(object sender, RoutedEventArgs e)
        {
            ViewModel.InfrastructureModeEnabled = false;
            ViewModel.HotspotModeEnabled = false;
        }
    }
}
