/*
 * Code-behind for a segment item. Its border and name text box sit inside MainContentControl's
 * visual tree, so they are looked up by name at runtime each time they are needed. Dictionary
 * segments show on every tab, while other segments show only on the layout tab. F2 starts a
 * rename, Escape unselects, and Delete removes layout segments. A left click or opening the
 * context menu focuses the border.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Editors;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.View
{
    public partial class SegmentItemView : SelectableUserControl
    {
        private SegmentViewModel SegmentViewModel => DataContext as SegmentViewModel;

        protected override UIElement GetSelectionFocusElement()
        {
            // First throws if no Border named SegmentBorder is in the visual tree yet, so this
            // needs the content to be loaded.
            return MainContentControl.FindVisualChildren<Border>().First(b => b.Name == "SegmentBorder");
        }

        protected override Func<TabType, bool> IsVisibleInTab()
        {
            // A null view model hides the item on every tab. For example, a dictionary segment on
            // UPLINK gives true, while a layout-only segment on UPLINK gives false.
            return tab => SegmentViewModel != null && 
                    (SegmentViewModel.IsInDictionary || tab == TabType.LAYOUT);
        }

        public SegmentItemView()
        {
            InitializeComponent();
        }

        void Rename(object sender, RoutedEventArgs e)
        {
            Rename();
        }

        private void SegmentBorder_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.F2)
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
        /// Delete removes a layout segment only; a dictionary segment is kept, as its menu has no Delete.
        /// </summary>
        private void SegmentBorder_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete && !SegmentViewModel.IsInDictionary)
            {
                e.Handled = true;
                SegmentViewModel.DeleteCommand.Execute(null);
            }
        }

        private void Rename()
        {
            // The text box is searched again on every rename. First throws if it is not found.
            var tb = MainContentControl.FindVisualChildren<MaskedTextBox>().First(b => b.Name == "SegmentTextBox");
            Keyboard.Focus(tb);
        }

        private void Switch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border b)
            {
                // Handling the click keeps parent elements from acting on the same mouse-up.
                e.Handled = true;
                b.Focus();
            }
        }

        private void Border_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sender is Border border)
            {
                // Opening the context menu focuses the border in the same way a left click does.
                border.Focus();
            }
        }
    }
}
