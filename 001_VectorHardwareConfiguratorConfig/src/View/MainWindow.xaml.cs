using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls.Ribbon;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Main;

namespace Vector.HardwareConfigurator.ConfigurationInterface.View
{
    /// <summary>
    /// The main window: the commands of <see cref="MainViewModel"/> and the panels of <see cref="ViewModel.PanelsViewModel"/>.
    /// </summary>
    public partial class MainWindow : RibbonWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A property the view model asks for (VLAN and filter menus) is selected in the property window.
        /// </summary>
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is MainViewModel oldViewModel)
            {
                oldViewModel.PanelsViewModel.EventAutoSelectProperty -= PanelsViewModel_EventAutoSelectProperty;
            }
            if (e.NewValue is MainViewModel viewModel)
            {
                viewModel.PanelsViewModel.EventAutoSelectProperty += PanelsViewModel_EventAutoSelectProperty;
            }
        }

        private void PanelsViewModel_EventAutoSelectProperty(object sender, Tuple<ISelectableModel, string> property)
        {
            PropertyWindow.SelectProperty(property);
        }

        /// <summary>
        /// The VLAN and filter menus are built from the current layout each time they open.
        /// </summary>
        private void RefreshMenu(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == sender)
            {
                BindingOperations.GetBindingExpression((MenuItem)sender, ItemsControl.ItemsSourceProperty)?.UpdateTarget();
            }
        }

        /// <summary>
        /// Closing asks about unsaved changes first (AskBeforeClosingCommand).
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
