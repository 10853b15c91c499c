/*
 * Code-behind of the segment dictionary view: the constructor loads the markup, and the key
 * handler opens the segment dictionary help page on F1.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Vector.HardwareConfigurator.ConfigurationInterface.Help;

namespace Vector.HardwareConfigurator.ConfigurationInterface.View
{
    /// <summary>
    /// The segment dictionary. F1 opens the help.
    /// </summary>
    public partial class SegmentsDictionaryView : UserControl
    {
        public SegmentsDictionaryView()
        {
            InitializeComponent();
        }

        private void SegmentsDictionaryView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only F1 is acted on, and it is not marked handled, so every key still reaches the
            // controls inside.
            if (e.Key == Key.F1)
            {
                HelpReference.ShowHelp(HelpReference.URL.SegmentsDictionary);
            }
        }
    }
}
