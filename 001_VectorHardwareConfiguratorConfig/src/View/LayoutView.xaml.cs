using System.Windows.Controls;
using System.Windows.Input;
using Vector.HardwareConfigurator.ConfigurationInterface.Help;
using Vector.HardwareConfigurator.ConfigurationInterface.ViewModel;

namespace Vector.HardwareConfigurator.ConfigurationInterface.View
{
    /// <summary>
    /// The layout: networks, segments and ports. Down and Up select the next and the previous model, F1 opens the help.
    /// </summary>
    public partial class LayoutView : UserControl
    {
        public LayoutView()
        {
            InitializeComponent();
        }

        private void LayoutView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                HelpReference.ShowHelp(HelpReference.URL.LayoutView);
            }
            // A name being edited keeps its keys.
            else if (!(e.OriginalSource is TextBox) && DataContext is LayoutViewModel viewModel)
            {
                if (e.Key == Key.Down)
                {
                    viewModel.SelectNextModel();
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
