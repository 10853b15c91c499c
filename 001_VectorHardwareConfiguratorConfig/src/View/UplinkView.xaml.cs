/*
 * Code-behind of the uplink list view: the key handler opens the uplink help page on F1, and
 * passes Down and Up to the list's view model, which moves the selection to the next or previous
 * uplink.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Vector.HardwareConfigurator.ConfigurationInterface.Help;
using Vector.HardwareConfigurator.ConfigurationInterface.ViewModel;

namespace Vector.HardwareConfigurator.ConfigurationInterface.View
{
    /// <summary>
    /// The uplink list. Down and Up select the next and the previous uplink, F1 opens the help.
    /// </summary>
    public partial class UplinkView : UserControl
    {
        public UplinkView()
        {
            InitializeComponent();
        }

        private void UplinkView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                HelpReference.ShowHelp(HelpReference.URL.UplinkView);
            }
            else if (DataContext is UplinkListViewModel viewModel)
            {
                // The arrow keys are used only while the DataContext is an UplinkListViewModel;
                // otherwise they are left unhandled.
                if (e.Key == Key.Down)
                {
                    viewModel.SelectNextModel();
                    // Marking the key handled ends its routing, so the elements inside do not also
                    // act on it.
                    e.Handled = true;
                }
                else if (e.Key == Key.Up)
                {
                    viewModel.SelectPreviousModel();
                    e.Handled = true;
                }
            }
        }
    }
}
