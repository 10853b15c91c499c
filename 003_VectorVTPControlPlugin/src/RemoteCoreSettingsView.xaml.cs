namespace Vector.VTP.ControlPlugin
{
    using System.Windows;
    using System.Windows.Controls;

    using Vector.VTP.ControlPlugin.ViewModels;

    /// <summary>
    /// The remote-core tab. Showing it reads the settings from the device and shows the errors of
    /// the fields; hiding it ends that.
    /// </summary>
    public partial class RemoteCoreSettingsView : UserControl
    {
        public RemoteCoreSettingsView()
        {
            InitializeComponent();
        }

        private RemoteCoreSettingsViewModel ViewModel => (RemoteCoreSettingsViewModel)DataContext;

        private void RemoteCoreSettingsView_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.LoadedCommand.Execute(null);
            ViewModel.TriggerValidation();
        }

        private void RemoteCoreSettingsView_Unloaded(object sender, RoutedEventArgs e)
        {
            ViewModel.UnloadedCommand.Execute(null);
        }
    }
}
