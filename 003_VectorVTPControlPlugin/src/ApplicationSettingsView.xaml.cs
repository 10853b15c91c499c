namespace Vector.VTP.ControlPlugin
{
    using System.Windows.Controls;

    /// <summary>
    /// The "Applications" tab; its view model comes from the locator.
    /// </summary>
    public partial class ApplicationSettingsView : UserControl
    {
        public ApplicationSettingsView()
        {
            InitializeComponent();
        }
    }
}
