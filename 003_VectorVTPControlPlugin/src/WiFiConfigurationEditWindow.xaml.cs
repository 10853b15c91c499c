namespace Vector.VTP.ControlPlugin
{
    using System.Windows;

    using Vector.VTP.ControlPlugin.ViewModels;

    /// <summary>
    /// The dialog that edits a WLAN profile or the hotspot, shown through the plug-in's window
    /// service so that it is owned by the host window.
    /// </summary>
    public partial class WiFiConfigurationEditWindow : Window, IWiFiEditWindowService
    {
        public WiFiConfigurationEditWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes as soon as the view model sets its dialog result (OK or Cancel).
        /// </summary>
        public bool? ShowDialog(WiFiNetworkViewModel dataContext)
        {
            return ControlPlugin.ShowDialogUntilResult(this, dataContext, () => dataContext.DialogResult);
        }
    }
}
