/*
 * Backs the visual of one port whose DataContext is a PortViewModel, and decides where selection
 * focus lands and in which tabs the port appears. Only layout ports, not dictionary ports, expose
 * the "MainBorder" element for selection focus. A dictionary port is visible in every tab, while a
 * layout port shows only in the LAYOUT tab. Mouse clicks and context-menu opening focus the border
 * so that its key handlers receive keys. F2 moves focus into the name box, Escape runs the
 * unselection command, and Delete deletes a layout port.
 */
using ActiproSoftware.Windows.Controls.Editors;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.View
{
    /// <summary>
    /// Interaktionslogik für PortItemView.xaml
    /// </summary>
    public partial class PortItemView : SelectableUserControl
    {
        #region Properties

        /// <summary>
        /// Null when the DataContext is missing or of another type; the overrides and key handlers
        /// below read it without a null check, so they need a PortViewModel to be set.
        /// </summary>
        PortViewModel PortViewModel => this.DataContext as PortViewModel;

        #endregion

        #region Constructor

        public PortItemView()
        {
            InitializeComponent();

            this.DataContextChanged += OnDataContextChanged;
        }

        #endregion

        #region Overrides

        protected override UIElement GetSelectionFocusElement()
        {
            // First throws if no Border named "MainBorder" is among the visual children, for
            // example before the template has been applied.
            return MainContentControl.FindVisualChildren<Border>().First(b => b.Name == "MainBorder");
        }

        protected override bool HasSelectionFocusElement()
        {
            return !PortViewModel.IsInDictionary;
        }

        protected override Func<TabType, bool> IsVisibleInTab()
        {
            // A layout port (IsInDictionary false) gives true only for LAYOUT, a dictionary port
            // gives true for any tab, and a view without a PortViewModel gives false.
            return tab => PortViewModel != null ? PortViewModel.IsInDictionary || tab == TabType.LAYOUT : false;
        }
         

        #endregion

        #region EventHandler

        private void OnDataContextChanged(object caller, DependencyPropertyChangedEventArgs e)
        {
            PortViewModel portViewModel = PortViewModel;
            if(portViewModel == null)
                return;
        }

        private void Rename(object sender, RoutedEventArgs e)
        {
            Rename();
        }

        private void MainBorder_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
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

        /// <summary>
        /// Delete removes a layout port from its segment only; a dictionary port is kept, as its menu has no Delete.
        /// </summary>
        private void MainBorder_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete && !PortViewModel.IsInDictionary)
            {
                e.Handled = true;
                PortViewModel.DeleteCommand.Execute(null);
            }
        }

        private void Rename()
        {
            // Rename does not change the name itself; it puts the caret in "PortTextBox" so the
            // user can type there, and First throws if that box is absent.
            MaskedTextBox box = this.MainContentControl.FindVisualChildren<MaskedTextBox>().First(b => b.Name == "PortTextBox");
            box.Focus();
            Keyboard.Focus(box);
        }
        
        private void MainBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    e.Handled = true;
                }
                // The border takes focus whether or not the event was marked handled, so later
                // KeyUp and KeyDown events reach it.
                border.Focus();
            }
        }

        private void Border_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sender is Border element)
            {
                // Focusing the border as its context menu opens keeps keyboard input with this
                // port while the menu is shown.
                element.Focus();
            }
        }
    }
    #endregion
}
