/*
 * Code-behind of the port dictionary view: the constructor loads the markup, and the key handler
 * opens the port dictionary help page on F1.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Vector.HardwareConfigurator.ConfigurationInterface.Help;

namespace Vector.HardwareConfigurator.ConfigurationInterface.View
{
    /// <summary>
    /// The port dictionary. F1 opens the help.
    /// </summary>
    public partial class PortsDictionaryView : UserControl
    {
        public PortsDictionaryView()
        {
            InitializeComponent();
        }

        private void PortsDictionaryView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Other keys are not marked handled, so they still reach the controls inside.
            if (e.Key == Key.F1)
            {
                HelpReference.ShowHelp(HelpReference.URL.PortsDictionary);
            }
        }
    }
}
