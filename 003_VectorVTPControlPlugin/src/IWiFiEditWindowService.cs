namespace Vector.VTP.ControlPlugin
{
    /// <summary>
    /// Service for the <see cref="WiFiConfigurationEditWindow"/>.
    /// </summary>
    public interface IWiFiEditWindowService
    {
        /// <summary>
        /// Opens the <see cref="WiFiConfigurationEditWindow"/>.
        /// </summary>
        /// <returns><see cref="bool"/> indicating the same as the result of invoking <see cref="System.Windows.Window.ShowDialog"/> on the window.</returns>
        bool? ShowDialog(ViewModels.WiFiNetworkViewModel dataContext);
    }

}
