namespace Vector.VTP.ControlPlugin
{
    using System.Windows;
    using System.Windows.Controls;

    using Vector.VTP.ControlPlugin.ViewModels;

    /// <summary>
    /// The "Settings" tab. The admin password leaves the password box only as a SecureString,
    /// handed to the view model's unlock command (which locks again while access is unlocked).
    /// </summary>
    public partial class DeviceSettingsView : UserControl
    {
        public DeviceSettingsView()
        {
            InitializeComponent();
        }

        private void AuthorizeButton_Click(object sender, RoutedEventArgs e)
        {
            ((DeviceSettingsViewModel)DataContext).UnlockAdminAccessCommand.Execute(AdminPasswordBox.SecurePassword);
            AdminPasswordBox.Clear();
        }
    }
}
