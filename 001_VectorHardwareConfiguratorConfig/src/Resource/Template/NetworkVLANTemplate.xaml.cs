/*
 * Code-behind for a resource-dictionary template that shows a network's VLAN list inside a
 * PropertyGrid. OnLoaded finds the enclosing PropertyGrid and stores it in propGrid. The Network,
 * the VLAN limit and the used count are all read through that grid, so the other handlers need
 * OnLoaded to have run first. Context-menu and keyboard handlers delete, copy and paste VLANs, and
 * copy and paste share the mVLANCopyPaste list. Key handlers move editing between the identifier
 * and name fields across rows, while click handlers use IsEditModeLock to decide when a row enters
 * edit mode. A nested command adds a VLAN to a port's membership, or removes it, from a checkbox.
 */
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Grids;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.View;
using Vector.HardwareConfigurator.ConfigurationInterface.ViewModel;
using ContextMenuType = Vector.HardwareConfigurator.ConfigurationInterface.Utils.ContextMenuType;
using CheckBox = ActiproSoftware.Windows.Controls.Ribbon.Controls.CheckBox;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Resource.Template
{
    public partial class NetworkVLANTemplate : ResourceDictionary, INotifyPropertyChanged
    {
        /// <summary>
        /// Creates a dependency resource dictionary containing
        /// the network VLAN template to bo used with the PropertyGrid.
        /// </summary>
        public NetworkVLANTemplate()
        {
            InitializeComponent();
        }
        
        public event PropertyChangedEventHandler PropertyChanged
        {
            // The event is forwarded to the _notifyPropertyChanged helper, so subscribers are
            // stored there and not on this dictionary.
            add => this._notifyPropertyChanged.PropertyChanged += value;
            remove => this._notifyPropertyChanged.PropertyChanged -= value;
        }

        /// <summary>
        /// This stays null until OnLoaded runs; Network, MaxAvailableVLANs and UsedVLANs all
        /// dereference it.
        /// </summary>
        private PropertyGrid propGrid;

        /// The Network of the PropertyGrid
        private Network Network => propGrid.DataObject as Network;

        /// <summary>
        /// This requires the grid's DataContext to be a PropertyWindowViewModel, because the result
        /// of the as-cast is used without a null check.
        /// </summary>
        private int MaxAvailableVLANs => (propGrid.DataContext as PropertyWindowViewModel).LayoutService.MaxAvailableVLANs;

        /// <summary>
        /// This is compared against MaxAvailableVLANs to decide whether paste, copy and wrap-around
        /// navigation may use another slot.
        /// </summary>
        private int UsedVLANs => (propGrid.DataContext as PropertyWindowViewModel).LayoutService.VLANsCount;


        /// <summary>
        /// This lock is to make sure that if more than one list view is used
        /// to set entries to edit mode, only one is allowed to set an item to edit mode.
        /// </summary>
        private bool IsEditModeLock;

        #region Copy-Paste-Members


        private NotifyPropertyChanged _notifyPropertyChanged = new NotifyPropertyChanged();

        /// <summary>
        /// Holds the VLANs for the copy-paste operations.
        /// </summary>
        private List<VLan> mVLANCopyPaste = new List<VLan>();

        #endregion

        /// <summary>
        /// The grid is located by type and by the name "propGrid". The max and used text blocks are
        /// then bound to the LayoutService, and the used count turns red while Network.CanAddVLAN
        /// is false.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            propGrid = Search.FindParent<PropertyGrid>(sender as DependencyObject, "propGrid");

            var tb = Search.FindChild<TextBlock>(propGrid, "tbMaxVLANs");
            tb.SetBinding(TextBlock.TextProperty, new Binding("MaxAvailableVLANs")
            {
                Source = (propGrid.DataContext as PropertyWindowViewModel).LayoutService
            });

            tb = Search.FindChild<TextBlock>(propGrid, "tbUsedVLAN");
            tb.SetBinding(TextBlock.TextProperty, new Binding("VLANsCount")
            {
                Source = (propGrid.DataContext as PropertyWindowViewModel).LayoutService
            });

            tb.SetBinding(TextBlock.ForegroundProperty, new Binding("CanAddVLAN")
            {
                Source = Network,
                Converter = new WpfBase.BoolToBrush
                {
                    FalseColor = new SolidColorBrush(Colors.Red),
                    TrueColor = new SolidColorBrush(Colors.Black),
                }
            });
        }

        /// <summary>
        /// Each item's enabled state is refreshed just before the menu opens. Items are identified
        /// by casting their Tag to ContextMenuType, and Cast&lt;MenuItem&gt; requires every entry
        /// in the menu to be a MenuItem.
        /// </summary>
        private void OpenNetworkContextMenu(object sender, RoutedEventArgs e)
        {
            var cm = sender as ContextMenu;
            if (cm != null)
            {
                var network = propGrid.DataObject as Network;
                if (network != null)
                {
                    var menuItems = cm.Items.Cast<MenuItem>();
                    var paste = menuItems.FirstOrDefault(res => (ContextMenuType)res.Tag == ContextMenuType.PASTE);
                    if (paste != null)
                    {
                        // Paste needs both a free slot and something copied. For example, with a
                        // maximum of 4 and 4 in use, paste is disabled even when the copy list is
                        // full.
                        paste.IsEnabled = (UsedVLANs < MaxAvailableVLANs) && (mVLANCopyPaste.Count > 0);
                    }

                    var copy = menuItems.FirstOrDefault(res => (ContextMenuType)res.Tag == ContextMenuType.COPY);
                    if (copy != null)
                    {
                        var listView = cm.PlacementTarget as ListView;
                        if (listView != null)
                        {
                            // With a single selection this reads SelectedItem as a VLan; with no
                            // selected VLan copy is disabled. Copy is also disabled at the
                            // limit, since pasting would have no room.
                            copy.IsEnabled = ((listView.SelectedItems.Count > 1) ||
                                              ((listView.SelectedItem as VLan)?.IsPlaceHolder() == false)) &&
                                                 (UsedVLANs < MaxAvailableVLANs);
                        }
                    }

                    var delete = menuItems.FirstOrDefault(res => (ContextMenuType)res.Tag == ContextMenuType.DELETE);
                    if (delete != null)
                    {
                        var listView = cm.PlacementTarget as ListView;
                        if (listView != null)
                        {
                            // Delete needs no free slot. It is enabled for a multi-selection, or
                            // for a single selected VLan that is not the placeholder.
                            delete.IsEnabled = (listView.SelectedItems.Count > 1) || ((listView.SelectedItem as VLan)?.IsPlaceHolder() == false);
                        }
                    }

                    var assign = menuItems.FirstOrDefault(res => (ContextMenuType)res.Tag == ContextMenuType.ASSIGN);
                    if (assign != null)
                    {
                        // The ItemsSource binding is pushed to the target again so that HasItems
                        // reflects the current data. Assign is then allowed only with exactly one
                        // row selected.
                        assign.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget();
                        var listView = ((ContextMenu)assign.Parent).PlacementTarget as ListView;
                        assign.IsEnabled = assign.HasItems && listView.SelectedItems.Count == 1;
                    }
                }
            }
        }

        private void DeleteNetworkVLAN(object sender, RoutedEventArgs e)
        {
            // The menu is reached through the clicked item's Parent, and the list view is the
            // menu's PlacementTarget.
            var cm = (ContextMenu)(sender as MenuItem).Parent;
            var listView = cm.PlacementTarget as ListView;
            if (listView != null)
            {
                DeleteNetworkVlan(listView);
            }
        }

        private void DeleteNetworkVlan(ListView listView)
        {
            var network = propGrid.DataObject as Network;
            if (network != null)
            {
                // This walks from the end so that, if removing an entry also drops it from
                // SelectedItems, the indices not yet visited still point at the right items.
                for (var idx = listView.SelectedItems.Count - 1; idx >= 0; idx--)
                {
                    network.RemoveVLAN(listView.SelectedItems[idx] as VLan);
                }
            }
        }

        private void CopyNetworkVLAN(object sender, RoutedEventArgs e)
        {
            var cm = (ContextMenu)(sender as MenuItem).Parent;
            var listView = cm.PlacementTarget as ListView;
            if (listView != null)
            {
                CopyNetworkVLAN(listView);
            }
        }

        private void CopyNetworkVLAN(ListView listView)
        {
            var network = propGrid.DataObject as Network;
            if (network != null)
            {
                // The list is cleared on every copy. Copying a selection made only of placeholders
                // therefore leaves it empty, which disables paste in the context menu.
                mVLANCopyPaste.Clear();
                foreach (object item in listView.SelectedItems)
                {
                    var vLan = item as VLan;
                    if (!vLan.IsPlaceHolder())
                    {
                        mVLANCopyPaste.Add(vLan);
                    }
                }
            }
        }

        private void PasteNetworkVLAN(object sender, RoutedEventArgs e)
        {
            PasteNetworkVLAN();
        }

        private void PasteNetworkVLAN()
        {
            var network = propGrid.DataObject as Network;
            if (network != null)
            {
                foreach (var vlan in mVLANCopyPaste)
                {
                    // Each copied VLAN is skipped if the network already has one with the same
                    // attribute. The limit is checked for each VLAN using the current count, so a
                    // paste can stop partway through the list.
                    if (!network.ContainsVLansWithSameAttribute(vlan) && (UsedVLANs < MaxAvailableVLANs))
                    {
                        // A new VLan is built from each copied entry and inserted before the last
                        // entry, so the last row stays last. For example, with 3 entries the copy
                        // lands at index 2.
                        network.VLans.Insert(network.VLans.Count - 1, new VLan(vlan));
                    }
                }
            }
        }

        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Delete:
                    if (e.Key == Key.Delete)
                    {
                        var listView = sender as ListView;
                        if (listView != null)
                        {
                            DeleteNetworkVlan(listView);
                        }

                        // The key is marked handled even when the sender is not a ListView, so the
                        // Delete key never reaches further handlers.
                        e.Handled = true;
                    }

                    break;

                case Key.C:
                    // The modifier test is an exact match, so Ctrl+Shift+C and Ctrl+Alt+C are
                    // ignored.
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        var listView = sender as ListView;
                        if (listView != null)
                        {
                            CopyNetworkVLAN(listView);
                        }

                        e.Handled = true;
                    }
                    break;

                case Key.V:
                    if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        PasteNetworkVLAN();
                        e.Handled = true;
                    }
                    break;
            }
        }

        #region VLan Identifier Event Hanlders

        /// <summary>
        /// With Shift, Tab or Return opens the identifier editor of the previous row. Without
        /// Shift, it opens the identifier editor of the same row.
        /// </summary>
        private void MoveToIdentifier(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    var control = sender as Control;
                    if (control != null)
                    {
                        var listView = Search.FindParent<ListView>(control);
                        var item = Search.FindParent<ListViewItem>(control);
                        // Move to this item if no item is currently selected
                        if (listView.SelectedIndex == -1)
                        {
                            // With nothing selected, the row holding the control is selected
                            // through its Tag, so the step below starts from that row.
                            listView.SelectedValue = item.Tag;
                        }
                        if (listView.SelectedIndex > 0)
                        {
                            listView.SelectedIndex--;
                        }
                        else if (UsedVLANs < MaxAvailableVLANs)
                        {
                            listView.SelectedIndex = listView.Items.Count - 1;
                        }
                        else
                        {
                            // For example, with 5 rows at the limit the selection wraps from index
                            // 0 to index 3. Math.Max keeps a one-row list at index 0.
                            listView.SelectedIndex = Math.Max(listView.Items.Count - 2, 0);
                        }
                        ((VLan)listView.SelectedItem).EditIdentifier = true;
                    }
                }
                else
                {
                    var control = sender as Control;
                    if (control != null)
                    {
                        var item = Search.FindParent<GridViewRowPresenter>(control);
                        ((VLan)item.Content).EditIdentifier = true;
                    }
                }
                // Marking the key handled stops the default Tab or Return behaviour, so focus
                // follows the edit flags set here.
                e.Handled = true;
            }
        }

        #endregion

        #region VLan Name EditBox Event Handlers

        /// <summary>
        /// With Shift, Tab or Return opens the name editor of the same row. Without Shift, it opens
        /// the name editor of the next row, wrapping to the first.
        /// </summary>
        private void MoveToName(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                // Move to name field
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    var control = sender as Control;
                    if (control != null)
                    {
                        var item = Search.FindParent<GridViewRowPresenter>(control);
                        ((VLan)item.Content).EditName = true;
                    }
                }
                else
                {
                    var control = sender as Control;
                    if (control != null)
                    {
                        var listView = Search.FindParent<ListView>(control);
                        var item = Search.FindParent<ListViewItem>(control);
                        // Move to this item if no item is currently selected
                        if (listView.SelectedIndex == -1)
                        {
                            listView.SelectedValue = item.Tag;
                        }
                        if (listView.SelectedIndex < (listView.Items.Count - 1))
                        {
                            listView.SelectedIndex++;
                            // At the limit the last row is skipped. For example, with 4 rows and
                            // UsedVLANs equal to MaxAvailableVLANs, stepping from index 2 lands on
                            // 3 and is reset to 0.
                            if ((listView.SelectedIndex == listView.Items.Count - 1) && (UsedVLANs == MaxAvailableVLANs))
                            {
                                listView.SelectedIndex = 0;
                            }
                        }
                        else
                        {
                            listView.SelectedIndex = 0;
                        }
                        ((VLan)listView.SelectedItem).EditName = true;
                    }
                }
                e.Handled = true;
            }
        }

        #region EditMode

        /// <summary>
        /// When the editor is created, all of its text is selected, so typing replaces the current
        /// value.
        /// </summary>
        private void VLEditor_Initialized(object sender, EventArgs e)
        {
            var box = sender as MaskedTextBox;
            if (box != null)
            {
                // Set focus
                box.CaretIndex = box.Text.Length;
                box.SelectionStart = 0;
                box.SelectionLength = box.Text.Length;
            }
        }

        /// <summary>
        /// A click on the name text enters edit mode only when GetIsEditModeEnable allows it.
        /// </summary>
        private void VLName_EditMode(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is TextBlock tb))
            {
                return;
            }

            if (tb.Tag is VLan vLan)
            {
                vLan.EditName = GetIsEditModeEnable(Search.FindParent<ListView>(tb));
            }
        }

        /// <summary>
        /// This returns true only when exactly one row is selected and the lock is already set. The
        /// first click on a newly selected row sets the lock and returns false, so editing opens on
        /// the second click. VLans_OnSelectionChanged presets the lock to true for a placeholder
        /// row, which lets that row open on the first click.
        /// </summary>
        private bool GetIsEditModeEnable(ListView lv)
        {
            if (lv.SelectedItems.Count == 1)
            {
                if (!IsEditModeLock)
                {
                    IsEditModeLock = true;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the edit mode lock to IsPlaceHolder() of the selected VLan if the selection
        /// of the ListView has changed.
        /// </summary>
        private void VLans_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ListView lv))
            {
                return;
            }

            // Clearing the selection leaves the lock unchanged.
            if (lv.SelectedItem != null)
            {
                this.IsEditModeLock = (lv.SelectedItem as VLan).IsPlaceHolder();
            }
        }

        private void VLans_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is ListView lv))
            {
                return;
            }

            // Selection is cleared only when the pointer is outside the list. Focus moving to an
            // editor inside the list by a click therefore keeps the selected row.
            if (!lv.IsMouseOver)
            {
                lv.SelectedItem = null;
            }
        }

        /// <summary>
        /// Clears the SelectedItem int the ListView if its visibility changes.
        /// </summary>
        private void VLans_VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is ListView lv)
            {
                lv.SelectedItem = null;
            }
        }

        private void VLName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is MaskedTextBox mtb))
            {
                return;
            }

            if (mtb.Tag is VLan vlan)
            {
                // Leaving the editor always ends name editing for its VLan, whatever key or click
                // caused it.
                vlan.EditName = false;
            }
        }

        private void VLIdentifier_EditMode(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is TextBlock tb))
            {
                return;
            }

            if (tb.Tag is VLan vLan)
            {
                // This uses the same two-step lock as the name field, so the two fields share one
                // lock.
                vLan.EditIdentifier = GetIsEditModeEnable(Search.FindParent<ListView>(tb));
            }
        }

        private void VLIdentifier_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!(sender is MaskedTextBox mtb))
            {
                return;
            }

            if (mtb.Tag is VLan vlan)
            {
                // Leaving the editor always ends identifier editing for its VLan.
                vlan.EditIdentifier = false;
            }
        }

        #endregion

        #endregion

        #region AddRemoveVLAN

        /// <summary>
        /// ToString returns ViewResources.Select, so anything that shows this checkbox as text
        /// shows that string.
        /// </summary>
        private class MyCheckBox : CheckBox
        {
            public override string ToString()
            {
                return ViewResources.Select;
            }
        }

        /// <summary>
        /// Ties one checkbox to one port and one VLAN. The constructor pre-checks the box when the
        /// port already has a member with the same Name and Identifier.
        /// </summary>
        private class AddRemoveVLANCommand : ICommand
        {
            public AddRemoveVLANCommand(CheckBox cb, Port port, VLan vlan)
            {
                this.cb = cb;
                this.port = port;
                this.vlan = vlan;

                if (port.Membership.FirstOrDefault(x => x.Name == vlan.Name && x.Identifier == vlan.Identifier) != null)
                {
                    cb.IsChecked = true;
                }
            }

            private CheckBox cb;
            private Port port;
            private VLan vlan;

            public event EventHandler CanExecuteChanged;

            /// <summary>
            /// The command can always run, and CanExecuteChanged is never raised.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                // The checkbox state is read after the click has toggled it. A checked box adds
                // the VLAN without looking for an existing entry.
                if (cb.IsChecked ?? false)
                {
                    port.Membership.Add(vlan);
                }
                else
                {
                    // The exact instance is removed if present. Otherwise the first member with
                    // the same Name and Identifier is removed, which covers a membership that
                    // holds a different but matching VLan object.
                    if (port.Membership.Contains(vlan))
                    {
                        port.Membership.Remove(vlan);
                    }
                    else
                    {
                        port.Membership.Remove(port.Membership.FirstOrDefault(x => x.Name == vlan.Name && x.Identifier == vlan.Identifier));
                    }
                }
            }
        }


        #endregion
    }
}
