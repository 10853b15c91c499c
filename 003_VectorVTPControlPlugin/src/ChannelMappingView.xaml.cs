/*
 * Connects the mapping tab's controls to its view model, which supplies the menus and does the
 * mapping work; this code only picks which menu or action applies and passes the selection on.
 * Selections in the tree and the application grid are copied into the view model on each change. A
 * drag starts in the assignment list once the pointer moves past the system drag distance with the
 * left button down. It ends in a drop on the tree, which hands the channel under the pointer and
 * the dragged assignment to the view model. Committed row edits are checked for a duplicate name
 * only after the grid has finished the edit.
 */
namespace Vector.VTP.ControlPlugin
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using CommonServiceLocator;

    using Vector.VTP.ControlPlugin.Services;
    using Vector.VTP.ControlPlugin.Services.Models;
    using Vector.VTP.ControlPlugin.ViewModels;

    using Application = Vector.VTP.ControlPlugin.ViewModels.Application;

    /// <summary>
    /// The "Mappings" tab. The context menus come from the view model by the kind of node or row
    /// they open on; an assignment dragged onto a channel is assigned to it; an edited application
    /// row updates its assignments unless its name is taken.
    /// </summary>
    public partial class ChannelMappingView : UserControl
    {
        /// <summary>
        /// Where the pointer was last seen with the left button up, relative to the window root
        /// (GetPosition(null)); a drag needs the pointer to move far enough from here.
        /// </summary>
        private Point mDragStart;

        public ChannelMappingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cast on every access, so it throws if the DataContext is not a ChannelMappingViewModel.
        /// </summary>
        private ChannelMappingViewModel ViewModel => (ChannelMappingViewModel)DataContext;

        #region tree

        private void HardwareTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A new value that is not a TreeNode gives null, which clears the view model's
            // selection.
            ViewModel.SelectedItemTreeView = e.NewValue as TreeNode;
        }

        /// <summary>
        /// The menu belongs to the node right-clicked, so that node becomes the selection first.
        /// </summary>
        private void TreeNode_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var node = element.DataContext as TreeNode;
            // The sender sits inside the item's template, so its TreeViewItem is found by walking
            // up the visual tree.
            var item = FindAncestor<TreeViewItem>(element);
            if (item != null)
            {
                item.IsSelected = true;
            }

            ContextMenu menu = null;
            if (node is ChannelNode)
            {
                menu = ViewModel.GetContextMenuChannelNode();
            }
            else if (node is AssignmentNode)
            {
                menu = ViewModel.GetContextMenuAssignmentNode();
            }
            else if (node is HardwareNode)
            {
                // Only clickable details count; the Ethernet and TS menu entries depend on whether
                // a detail with the matching resource label is among them.
                var details = node.Info.TreeNodeDetails.SelectMany(topic => topic.Details).Where(detail => detail.Clickable).ToList();
                menu = ViewModel.GetContextMenuHardwareNode(
                    details.Any(detail => detail.Name == Properties.Resources.ChannelMappingTabDetailedViewEthLabel),
                    details.Any(detail => detail.Name == Properties.Resources.ChannelMappingTabDetailedViewTSLabel));
            }

            // Marking the event handled stops the menu from opening, as for a node of none of the
            // three kinds or a null menu from the view model.
            if (menu == null)
            {
                e.Handled = true;
                return;
            }

            // Set just before WPF opens it, so the element shows the menu the view model returned
            // at this opening.
            element.ContextMenu = menu;
        }

        private void HardwareTree_Drop(object sender, DragEventArgs e)
        {
            // Either value is null when the data holds no AssignmentNode or the drop lands off a
            // channel; both go to the view model unchecked.
            var assignment = e.Data.GetData(typeof(AssignmentNode)) as AssignmentNode;
            var channel = (e.OriginalSource as FrameworkElement)?.DataContext as ChannelNode;
            ViewModel.AppChannelEntryUpdate(channel, assignment);
        }

        #endregion

        #region assignments and details

        private void AssignmentListView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(null);
            // While the button is up the start point follows the pointer, so it ends up where the
            // button was pressed.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                mDragStart = position;
                return;
            }

            // A move is ignored only while both axes stay under their minimum; with minimums of 4,
            // moving 5 right and 0 down starts a drag.
            if (System.Math.Abs(position.X - mDragStart.X) < SystemParameters.MinimumHorizontalDragDistance
                && System.Math.Abs(position.Y - mDragStart.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            if ((e.OriginalSource as FrameworkElement)?.DataContext is AssignmentNode assignment)
            {
                // DoDragDrop blocks until the drop or cancel; HardwareTree_Drop reads the
                // AssignmentNode back out of the data by its type.
                DragDrop.DoDragDrop(AssignmentListView, assignment, DragDropEffects.Link);
            }
        }

        /// <summary>
        /// The clickable details of a hardware node open its configuration tools.
        /// </summary>
        private void DetailButton_Click(object sender, RoutedEventArgs e)
        {
            var detail = ((FrameworkElement)sender).DataContext as Detail;
            if (detail == null) { return; }

            // The same resource labels decide the hardware-node menu entries, so button and menu
            // agree on which tool a detail opens.
            if (detail.Name == Properties.Resources.ChannelMappingTabDetailedViewEthLabel)
            {
                ViewModel.LaunchEthernetConfig();
            }
            else if (detail.Name == Properties.Resources.ChannelMappingTabDetailedViewTSLabel)
            {
                ViewModel.LaunchTSConfig();
            }
        }

        #endregion

        #region applications

        private void ApplicationGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // OfType keeps only Application items, so any other selected item is left out.
            ViewModel.SelectedItemsApplicationView = ApplicationGrid.SelectedItems.OfType<Application>().ToList();

            // A row the user has just added is opened for editing its name.
            var added = ApplicationGrid.SelectedItem as Application;
            // Both flags are cleared first, so later selection changes on the same row do not
            // reopen the editor.
            if (ViewModel.NewRowCreated && added != null && added.LastCreatedByUser)
            {
                ViewModel.NewRowCreated = false;
                added.LastCreatedByUser = false;
                ApplicationGrid.ScrollIntoView(added);
                ApplicationGrid.CurrentCell = new DataGridCellInfo(added, ApplicationGrid.Columns[1]);
                ApplicationGrid.BeginEdit();
            }
        }

        private void ApplicationGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            var application = e.Row.Item as Application;
            // Only user-defined applications may be edited; any other row, including one whose
            // item is not an Application, is refused.
            e.Cancel = application == null || application.Type != ApplicationType.UserDefined;
        }

        /// <summary>
        /// A name another row already has is refused; otherwise the row's assignments follow its channel counts.
        /// </summary>
        private void ApplicationGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // Cancelled edits need no check.
            if (e.EditAction != DataGridEditAction.Commit) { return; }

            var row = e.Row.Item;
            // Posted to the dispatcher so it runs after the grid has finished ending this edit,
            // when the row can be selected and edited again.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (ViewModel.CheckAppNameAlreadyExists(row))
                {
                    ServiceLocator.Current.GetInstance<IWindowService>().ShowMessage(Properties.Resources.ChannelMappingTabTitle,
                        Properties.Resources.ChannelMappingWarningApplicationCreation, MessageBoxButton.OK, MessageBoxImage.Warning);
                    // Reselecting the row and reopening its edit keeps the user on it until the
                    // name is changed.
                    ApplicationGrid.SelectedItem = row;
                    ApplicationGrid.BeginEdit();
                    return;
                }

                ViewModel.UpdateAssignmentListForSingleApp(row);
            }));
        }

        private void ApplicationGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var application = ApplicationGrid.SelectedItem as Application;
            // With nothing selected, or a non-user-defined row, the view model is asked for the
            // menu without user-defined entries.
            ApplicationGrid.ContextMenu = ViewModel.GetContextMenuApplicationNode(application != null && application.Type == ApplicationType.UserDefined);
        }

        #endregion

        #region buttons

        /// <summary>
        /// These buttons only forward to the view model, which does the work.
        /// </summary>
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SetApplicationConfig();
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ImportApplicationConfigFromJSON();
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.ExportApplicationConfig();
        }

        #endregion

        private static T FindAncestor<T>(DependencyObject element) where T : DependencyObject
        {
            // Starts at the element itself, so it returns it when it already is a T, and null once
            // the root is passed without a match.
            while (element != null && !(element is T))
            {
                element = System.Windows.Media.VisualTreeHelper.GetParent(element);
            }

            return element as T;
        }
    }
}
