/*
 * Code-behind for a network item that appears only on the layout tab. Selection focus goes to
 * MainBorder, but only when the bound view model is a real network and not a placeholder. Pressing
 * F2 or choosing the Rename handler moves keyboard focus into NetworkTextBox to edit the name.
 * Escape asks the view model to unselect the item. A mouse click focuses the clicked border.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.View
{
    public partial class NetworkItemView : SelectableUserControl
    {
        /// <summary>
        /// Null when DataContext is missing or is not a NetworkViewModel.
        /// </summary>
        private NetworkViewModel NetworkViewModel => DataContext as NetworkViewModel;

        protected override UIElement GetSelectionFocusElement()
        {
            return MainBorder;
        }

        protected override bool HasSelectionFocusElement()
        {
            // Comparing with false makes a null view model count as having no focus element, the
            // same as a placeholder network.
            return NetworkViewModel?.IsPlaceholderNetwork == false;
        }

        public NetworkItemView()
        {
            InitializeComponent();
        }

        private void Rename(object sender, RoutedEventArgs e)
        {           
            Rename();
        }

        private void NetworkBorder_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.F2)
            {
                // Marking the key handled keeps the routed event from reaching handlers further up
                // the tree.
                e.Handled = true;
                Rename();
            }
            // Escape unselects the item; an edit of its name keeps its own Escape.
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                ((SelectableViewModel)DataContext).UnselectionCommand.Execute(null);
            }
        }

        private void Rename()
        {
            NetworkTextBox.Focus();
            Keyboard.Focus(NetworkTextBox);
        }

        private void NetworkBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Placeholder networks never take focus on click, matching HasSelectionFocusElement.
            if (!NetworkViewModel.IsPlaceholderNetwork && sender is Border border)
            {
                border.Focus();
            }
        }

        protected override Func<TabType, bool> IsVisibleInTab()
        {
            return tab => tab == TabType.LAYOUT;
        }
    }
}
