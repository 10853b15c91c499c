/*
 * Code-behind for a WPF resource template that edits the ordered filter rules of an Uplink in a
 * TreeView. Each rule is a pass or stop filter holding typed properties such as ports, direction
 * or MAC addresses. OnLoaded must run first: it locates the surrounding PropertyGrid, main Grid
 * and TreeView, and only then do Filters, Uplink and most handlers that touch tvFilters become
 * usable. Context menu commands, keyboard shortcuts and the DataContext objects attached to menu
 * entries all lead to a small set of operations: add, delete, copy, paste, toggle and
 * reprioritise. These change Uplink.Filters and then reselect the affected tree row, while copy
 * and paste share the single CopyPaste slot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Grids;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ComboBox = ActiproSoftware.Windows.Controls.Ribbon.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;
using MenuItem = System.Windows.Controls.MenuItem;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Grid = System.Windows.Controls.Grid;
using TreeView = System.Windows.Controls.TreeView;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.Model.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Resource.Template
{
    /// <summary>
    /// Dictionary containing the filtering system based on grids.
    /// </summary>
    public partial class FilterTemplate : INotifyPropertyChanged
    {
        #region implementation of INotifyPropertyChanged

        /// <summary>
        /// Notifies UI of property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are stored on the helper instance rather than on this class; adding and
            // removing both go to that same object.
            add { _notifyPropertyChanged.PropertyChanged += value; }
            remove { _notifyPropertyChanged.PropertyChanged -= value; }
        }

        #endregion

        #region Private Members

        private NotifyPropertyChanged _notifyPropertyChanged = new NotifyPropertyChanged();
        /// <summary>
        /// Controls found by name in the visual tree; they stay null until OnLoaded or
        /// InitiateContextMenu has run, so handlers using them depend on that order.
        /// </summary>
        private Grid grid;
        private TreeView tvFilters;
        private MenuItem miAddFilter;
        private MenuItem miAddProperty;
        private MenuItem miPassStopFilter;
        private MenuItem miDeleteFilter;
        private MenuItem miCopyFilter;
        private MenuItem miPasteFilter;
        private MenuItem miPasteProperty;
        /// <summary>
        /// The four priority entries, refilled in order miPriority1 to miPriority4 each time the
        /// menu is linked, so enabling or disabling kPriority affects all of them together.
        /// </summary>
        private List<MenuItem> miPrioFilter = new List<MenuItem>();
        private PropertyGrid propGrid;

        /// <summary>
        /// Identifies context menu entries for SetContextMenuEnable; kPriority stands for the whole
        /// miPrioFilter group rather than one item.
        /// </summary>
        private enum MenuEntry : byte
        {
            kAddFilter = 0,
            kAddProperty = 1,
            kDelete = 2,
            kCopy = 3,
            kPasteFilter = 4,
            kPasteProperty = 5,
            kPriority = 6
        }

        /// <summary>
        /// Matches a MAC prefix of one to five complete hex byte pairs joined by colons, e.g. "0A"
        /// or "0A:1B:2C". It matches neither text with a trailing colon nor a full six-byte
        /// address.
        /// </summary>
        private static readonly Regex kRegexPartialMac = new Regex("^[a-fA-F0-9]{2}(:[a-fA-F0-9]{2}){0,4}$");

        #endregion

        #region Properties

        /// <summary>
        /// Single-slot clipboard holding either a Filter or a BasicFilterProperty copy; null means
        /// nothing has been copied, which disables both paste entries.
        /// </summary>
        private object CopyPaste { get; set; }
        /// <summary>
        /// Resolved from the property grid on every access. Reading it before OnLoaded has set
        /// propGrid throws, and it is null when the grid's DataObject is not an Uplink; Filters
        /// dereferences it without a check.
        /// </summary>
        private Uplink Uplink => propGrid.DataObject as Uplink;

        /// <summary>
        /// Collection of filter of an <see cref="Uplink"/>.
        /// </summary>
        public ObservableCollection<BasicFilter> Filters => Uplink.Filters;

        private int Index { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public FilterTemplate()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Re-finds the menu entries under the given menu each time it opens; the priority list is
        /// cleared first so repeated openings don't accumulate duplicate entries.
        /// </summary>
        private void LinkMenuEntryWithProperty(DependencyObject caller)
        {
            miPassStopFilter = Search.FindChild<MenuItem>(caller, "miPassStopFilter");
            miAddFilter = Search.FindChild<MenuItem>(caller, "miAddFilter");
            miAddProperty = Search.FindChild<MenuItem>(caller, "miAddProperty");
            miDeleteFilter = Search.FindChild<MenuItem>(caller, "miDeleteFilter");
            miCopyFilter = Search.FindChild<MenuItem>(caller, "miCopyFilter");
            miPasteFilter = Search.FindChild<MenuItem>(caller, "miPasteFilter");
            miPasteProperty = Search.FindChild<MenuItem>(caller, "miPasteProperty");

            miPrioFilter.Clear();
            miPrioFilter.Add(Search.FindChild<MenuItem>(caller, "miPriority1"));
            miPrioFilter.Add(Search.FindChild<MenuItem>(caller, "miPriority2"));
            miPrioFilter.Add(Search.FindChild<MenuItem>(caller, "miPriority3"));
            miPrioFilter.Add(Search.FindChild<MenuItem>(caller, "miPriority4"));
        }

        /// <summary>
        /// Wires the template to its host once the visual tree exists. It needs an ancestor
        /// PropertyGrid named propGrid, an ancestor Grid named MainGrid and a descendant TreeView
        /// named tvFilters, and later handlers rely on these fields.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DependencyObject root = sender as DependencyObject;
            propGrid = Search.FindParent<PropertyGrid>(root, "propGrid");
            grid = Search.FindParent<Grid>(root, "MainGrid");

            tvFilters = Search.FindChild<TreeView>(root, "tvFilters");
            // This direct assignment is replaced by the binding set below, which reads the
            // collection through the Uplink's Filters property.
            tvFilters.ItemsSource = Filters;
            UpdateFilterRuleNames();
            // Unsubscribing before subscribing keeps a single handler attached when Loaded fires
            // more than once, e.g. after the template is unloaded and shown again.
            Filters.CollectionChanged -= OnFiltersCollectionChanged;
            Filters.CollectionChanged += OnFiltersCollectionChanged;

            Binding binding = new Binding("Filters")
            {
                Source = Uplink
            };

            tvFilters.SetBinding(ItemsControl.ItemsSourceProperty, binding);

            binding = new Binding("IsEnabled")
            {
                Source = Uplink
            };

            // The whole main grid is enabled or disabled together with the Uplink's IsEnabled
            // flag.
            grid.SetBinding(UIElement.IsEnabledProperty, binding);
        }

        /// <summary>
        /// Gives every rule the same display name "Filter". It runs at load and after every
        /// collection change, so added or pasted rules get the name too.
        /// </summary>
        private void UpdateFilterRuleNames()
        {
            for (int i = 0; i < Filters.Count; i++)
            {
                Filters[i].Name = "Filter";
            }
        }

        /// <summary>
        /// Renames the rules, then keeps the per-rule property subscriptions in step with the
        /// collection: only the first entry of an Add is hooked, while a Remove unhooks every
        /// removed rule.
        /// </summary>
        private void OnFiltersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateFilterRuleNames();
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                (e.NewItems[0] as BasicFilter).Filters.CollectionChanged += AutoSelectProperty;
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var filter in e.OldItems)
                {
                    (filter as BasicFilter).Filters.CollectionChanged -= AutoSelectProperty;
                }
            }
        }

        /// <summary>
        /// When a property is added to a hooked rule, its row is searched for in the whole tree and
        /// selected. If no container exists yet, the search finds nothing and the selection is left
        /// as it was.
        /// </summary>
        private void AutoSelectProperty(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (Search.FindItemInItemControlTree(tvFilters, e.NewItems[0]) is TreeViewItem item)
                {
                    item.IsSelected = true;
                }
            }
        }

        #endregion

        #region ContextMenu

        /// <summary>
        /// Maps a logical entry to its MenuItem; call this only after LinkMenuEntryWithProperty,
        /// since the fields are null until then.
        /// </summary>
        private void SetContextMenuEnable(MenuEntry entry, bool isEnabled)
        {
            switch (entry)
            {
                case MenuEntry.kAddFilter:
                    miAddFilter.IsEnabled = isEnabled;
                    break;
                case MenuEntry.kAddProperty:
                    miAddProperty.IsEnabled = isEnabled;
                    break;
                case MenuEntry.kDelete:
                    miDeleteFilter.IsEnabled = isEnabled;
                    break;
                case MenuEntry.kCopy:
                    miCopyFilter.IsEnabled = isEnabled;
                    break;
                case MenuEntry.kPasteFilter:
                    miPasteFilter.IsEnabled = isEnabled;
                    break;
                case MenuEntry.kPasteProperty:
                    miPasteProperty.IsEnabled = isEnabled;
                    break;
                case MenuEntry.kPriority:
                    foreach (var prio in miPrioFilter)
                    {
                        prio.IsEnabled = isEnabled;
                    }
                    break;
            }
        }

        /// <summary>
        /// Generic property used for every FilterType without a dedicated class; AddProperty uses
        /// it for all types except Port and Direction.
        /// </summary>
        private FilterProperty CreateFilterProperty(FilterType type, Filter fg)
        {
            return new FilterProperty(type, fg);
        }

        /// <summary>
        /// Add a property in the selected filter.
        /// </summary>
        /// <param name="sender">object who calls the method</param>
        /// <param name="e">data of the event</param>
        public void AddProperty(object sender, EventArgs e)
        {
            // Only MenuItem senders are handled, because the FilterType to add is read from the
            // item's Tag, which OpenContextMenu sets.
            if (sender is MenuItem menuItem)
            {
                Filter filter = null;

                // Picks the target rule from the selection: a rule itself, the owner of a selected
                // property, or, for a FilterWithoutProperty, a new rule with the same pass state
                // that is added to the Uplink first.
                if (tvFilters.SelectedItem is object item)
                {
                    switch (item)
                    {
                        case Filter f:
                            filter = f;
                            break;
                        case BasicFilterProperty p:
                            filter = p.Owner;
                            break;
                        case FilterWithoutProperty f:
                            filter = new Filter(f.IsPass);
                            AddFilter(filter);
                            break;
                    }
                }

                // With no selection a new pass rule is created to hold the property.
                if (filter == null)
                {
                    filter = new Filter(true);
                    AddFilter(filter);
                }

                // Port and Direction have their own property classes and every other type becomes
                // a generic FilterProperty. The rule is passed to the property's constructor as
                // its owner and also receives the property through AddProperty.
                switch ((FilterType)menuItem.Tag)
                {
                    case FilterType.Port:
                        BasicFilterProperty portsProperty = new FilterPorts(filter);
                        filter.AddProperty(portsProperty);
                        break;
                    case FilterType.Direction:
                        BasicFilterProperty propDir = new FilterDirection(filter);
                        filter.AddProperty(propDir);
                        break;
                    default:
                        FilterProperty prop = this.CreateFilterProperty((FilterType)menuItem.Tag, filter);
                        filter.AddProperty(prop);
                        break;
                }
            }
        }

        /// <summary>
        /// Selects the tree row containing the element where the routed event started, so acting on
        /// a control inside a row also selects that row.
        /// </summary>
        private void AutoSelect(object sender, RoutedEventArgs e)
        {
            if (Search.FindParent<TreeViewItem>(e.OriginalSource as DependencyObject) is TreeViewItem item)
            {
                item.IsSelected = true;
            }
        }

        #region Filter

        /// <summary>
        /// Add a pass filter to the <see cref="Uplink"/> collection.
        /// </summary>
        /// <param name="sender">object who calls the method</param>
        /// <param name="e">data of the event</param>
        public void AddPassFilter(object sender, EventArgs e)
        {
            AddFilter(new Filter(true));
        }

        /// <summary>
        /// Add a stop filter to the <see cref="Uplink"/> collection.
        /// </summary>
        /// <param name="sender">object who calls the method</param>
        /// <param name="e">data of the event</param>
        public void AddStopFilter(object sender, EventArgs e)
        {
            AddFilter(new Filter(false));
        }

        /// <summary>
        /// Adds through Uplink rather than directly to Filters, then selects the new rule.
        /// ContainerFromItem returns null when the tree has not generated the row yet, and the
        /// selection is then skipped.
        /// </summary>
        private void AddFilter(Filter filter)
        {
            Uplink.Add(filter);
            if (tvFilters.ItemContainerGenerator.ContainerFromItem(filter) is TreeViewItem item)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Paste a source filter in the target filter.
        /// </summary>
        /// <param name="source">source filter</param>
        /// <param name="dest">target filter</param>
        public void PasteProperty(Filter source, Filter dest)
        {
            // Merges all properties of source into dest, with dest as each clone's owner: types
            // dest lacks are appended and types it already has are replaced. E.g. source {SrcMac,
            // Port} into dest {Port, Direction}: SrcMac is added, Port is replaced, Direction is
            // kept.
            foreach (var prop in source.Filters)
            {
                var propClone = prop.Clone(dest) as BasicFilterProperty;

                if (!dest.Contains(prop.MyType))
                {
                    dest.AddProperty(propClone);
                }
                else
                {
                    dest.Replace(prop.MyType, propClone);
                }
            }
        }

        /// <summary>
        /// Delete a <see cref="Filter"/> from the collection.
        /// </summary>
        /// <param name="filter">selected filter</param>
        public void DeleteFilter(Filter filter)
        {
            Filters.Remove(filter);
        }

        /// <summary>
        /// Delete a <see cref="BasicFilterProperty"/> from the filter.
        /// </summary>
        /// <param name="property">property to delete</param>
        /// <see cref="Filter"/>
        public void DeleteProperty(BasicFilterProperty property)
        {
            // Removing the last property also removes its rule, so a rule emptied this way does
            // not stay in Filters.
            Filter filter = property.Owner;
            filter.Filters.Remove(property);

            if (filter.Filters.Count == 0)
            {
                this.DeleteFilter(filter);
            }
        }

        /// <summary>
        /// Relinks the menu entries and gives each a fresh command object, built with this
        /// template, as its DataContext; all four priority entries share one SetPriority instance.
        /// </summary>
        private void InitiateContextMenu(DependencyObject caller)
        {
            this.LinkMenuEntryWithProperty(caller);
            miDeleteFilter.DataContext = new DeleteFilter(this);
            miCopyFilter.DataContext = new CopyFilter(this);
            miPasteFilter.DataContext = new PasteFilter(this);
            miPasteProperty.DataContext = new PasteProperty(this);
            SetPriority prio = new SetPriority(this);
            foreach (var pd in miPrioFilter)
            {
                pd.DataContext = prio;
            }
        }

        private void OpenContextMenu(object sender, RoutedEventArgs e)
        {
            if (sender is ContextMenu menu)
            {
                // The submenu of property types is rebuilt on every opening, so its enabled states
                // follow the current selection.
                InitiateContextMenu(menu);
                miAddProperty.Items.Clear();

                // pass reflects the selected rule, or the owner of a selected property. With
                // nothing selected it stays true, and the toggle entry is disabled anyway.
                bool pass = true;
                if (tvFilters.SelectedItem != null &&
                    ((tvFilters.SelectedItem is BasicFilter filter && !filter.IsPass) ||
                     (tvFilters.SelectedItem is BasicFilterProperty prop && !prop.Owner.IsPass)))
                {
                    pass = false;
                }

                miPassStopFilter.IsEnabled = tvFilters.SelectedItem != null;
                // Header and icon show the state the toggle switches to: a pass rule offers Stop
                // with the stop icon, and a stop rule offers Pass with the pass icon.
                miPassStopFilter.Header = TemplateResources.ToggleTo + (pass ? TemplateResources.StopFilter : TemplateResources.PassFilter);
                miPassStopFilter.Icon = new AutoGreyableImage
                {
                    Source = pass
                        ? new ImageSourceConverter().ConvertFromString("pack://application:,,,/Vector.HardwareConfigurator.WPFInterface;component/Resource/Images/PNG/FilterStop_16.png") as ImageSource
                        : new ImageSourceConverter().ConvertFromString("pack://application:,,,/Vector.HardwareConfigurator.WPFInterface;component/Resource/Images/PNG/FilterPass_16.png") as ImageSource
                };

                // The rule whose contents decide which property types can still be added: the
                // selected rule, the owner of a selected property, or null when nothing is
                // selected.
                BasicFilter myFilter = tvFilters.SelectedItem == null
                    ? null
                    : (tvFilters.SelectedItem is BasicFilter basicFilter)
                        ? basicFilter
                        : (tvFilters.SelectedItem as BasicFilterProperty).Owner;

                // One entry per FilterType, labelled by its description and tagged with the type
                // that AddProperty reads back.
                foreach (FilterType filterType in Enum.GetValues(typeof(FilterType)))
                {
                    MenuItem itemType = new MenuItem { Header = filterType.Description(), Tag = filterType };
                    itemType.Click += AddProperty;
                    miAddProperty.Items.Add(itemType);

                    // a property already contained in the filter cannot be added
                    itemType.IsEnabled = myFilter == null || !myFilter.Contains((FilterType)itemType.Tag);
                }

                // A rule can be copied only once it holds at least one property, and a
                // FilterWithoutProperty can't be deleted, copied or moved. With no selection no
                // case matches, so these entries keep their previous enabled state.
                switch (tvFilters.SelectedItem)
                {
                    case Filter _:
                        this.SetContextMenuEnable(MenuEntry.kAddFilter, true);
                        this.SetContextMenuEnable(MenuEntry.kAddProperty, true);
                        this.SetContextMenuEnable(MenuEntry.kDelete, true);
                        this.SetContextMenuEnable(MenuEntry.kCopy, myFilter.Filters.Count > 0);
                        this.SetContextMenuEnable(MenuEntry.kPriority, true);
                        break;
                    case FilterWithoutProperty _:
                        this.SetContextMenuEnable(MenuEntry.kAddFilter, true);
                        this.SetContextMenuEnable(MenuEntry.kAddProperty, true);
                        this.SetContextMenuEnable(MenuEntry.kDelete, false);
                        this.SetContextMenuEnable(MenuEntry.kCopy, false);
                        this.SetContextMenuEnable(MenuEntry.kPriority, false);
                        break;
                    case BasicFilterProperty _:
                        this.SetContextMenuEnable(MenuEntry.kAddFilter, true);
                        this.SetContextMenuEnable(MenuEntry.kAddProperty, true);
                        this.SetContextMenuEnable(MenuEntry.kDelete, true);
                        this.SetContextMenuEnable(MenuEntry.kCopy, true);
                        this.SetContextMenuEnable(MenuEntry.kPriority, true);
                        break;
                }
                // Paste entries depend only on whether something has been copied, not on the
                // selection, because both paste paths create a new rule when nothing fits.
                this.SetContextMenuEnable(MenuEntry.kPasteFilter, CopyPaste != null);
                this.SetContextMenuEnable(MenuEntry.kPasteProperty, CopyPaste != null);
            }
        }

        private void SwitchFilter(object sender, RoutedEventArgs e)
        {
            SwitchFilter();
        }

        /// <summary>
        /// Flips pass/stop on the selected rule or on the owner of the selected property; any other
        /// selection does nothing.
        /// </summary>
        private void SwitchFilter()
        {
            if (tvFilters.SelectedItem is BasicFilter filter)
            {
                filter.IsPass = !filter.IsPass;
            }
            else if (tvFilters.SelectedItem is BasicFilterProperty property)
            {
                property.Owner.IsPass = !property.Owner.IsPass;
            }
        }

        /// <summary>
        /// Stores a copy built with the matching copy constructor. The specific property types are
        /// tested before Filter, and any other selection, including none, leaves the clipboard
        /// unchanged.
        /// </summary>
        internal void CopyFilter(object selected)
        {
            if (selected is FilterProperty property)
            {
                CopyPaste = new FilterProperty(property);
            }
            else if (selected is FilterPorts portsFilter)
            {
                CopyPaste = new FilterPorts(portsFilter);
            }
            else if (selected is FilterDirection dirFilter)
            {
                CopyPaste = new FilterDirection(dirFilter);
            }
            else if (selected is Filter f)
            {
                CopyPaste = new Filter(f);
            }
        }

        /// <summary>
        /// Pastes as a new rule appended to the Uplink. A copied rule is copied again, so repeated
        /// pastes each add a separate instance; a copied property is wrapped in a new rule of its
        /// own.
        /// </summary>
        internal void PasteFilter()
        {
            if (this.CopyPaste == null)
            {
                return;
            }

            if (CopyPaste is Filter fp)
            {
                AddFilter(new Filter(fp));
            }
            else if (CopyPaste is BasicFilterProperty bfilter)
            {
                bool pass = true;

                // The new rule takes the pass state of the BasicFilter selected in the tree under
                // the main grid and defaults to pass. The object initializer overrides the false
                // given to the constructor.
                if (Search.FindChild<TreeView>(grid) is TreeView tree)
                {
                    if (tree.SelectedItem is BasicFilter f)
                    {
                        pass = f.IsPass;
                    }
                }

                Filter fg = new Filter(false) { IsPass = pass };

                // Each property type is recreated with fg as owner. An unknown type returns before
                // AddFilter, so no empty rule is added.
                if (bfilter is FilterProperty fprop)
                {
                    fg.AddProperty(new FilterProperty(fprop, fg));
                }
                else if (bfilter is FilterPorts portsFilter)
                {
                    fg.AddProperty(new FilterPorts(portsFilter, fg));
                }
                else if (bfilter is FilterDirection filterDirection)
                {
                    fg.AddProperty(new FilterDirection(filterDirection, fg));
                }
                else
                {
                    return;
                }
                AddFilter(fg);
            }
        }

        /// <summary>
        /// Pastes into the selection instead of beside it. A copied rule's properties are merged
        /// into the selected rule or into the owner of a selected FilterProperty; a copied property
        /// is cloned into the selected rule or into the selected property's owner.
        /// </summary>
        internal void PasteProperty(object selected)
        {
            if (this.CopyPaste == null)
            {
                return;
            }

            if (this.CopyPaste is Filter filter)
            {
                if (selected is Filter fg)
                {
                    this.PasteProperty(filter, fg);
                }
                else if (selected is FilterProperty prop)
                {
                    this.PasteProperty(filter, prop.Owner);
                }
                else
                {
                    // With no suitable target, a new rule with the selected BasicFilter's pass
                    // state (pass by default) is added first, and the copied properties are then
                    // merged into it.
                    bool pass = true;

                    if (Search.FindChild<TreeView>(grid) is TreeView tree)
                    {
                        if (tree.SelectedItem is BasicFilter f)
                        {
                            pass = f.IsPass;
                        }
                    }

                    Filter fCurrent = new Filter(false) { IsPass = pass };
                    AddFilter(fCurrent);
                    this.PasteProperty(filter, fCurrent);
                }
            }
            else if (CopyPaste is BasicFilterProperty bFiltPaste)
            {
                if (selected is BasicFilterProperty bprop)
                {
                    // The clone is appended with AddProperty here, whereas the rule branch above
                    // replaces properties of a type the target already has.
                    bprop.Owner.AddProperty(bFiltPaste.Clone(bprop.Owner) as BasicFilterProperty);
                }
                else if (selected is Filter fg)
                {
                    fg.AddProperty(bFiltPaste.Clone(fg) as BasicFilterProperty);
                }
                else
                {
                    bool pass = true;

                    if (Search.FindChild<TreeView>(grid) is TreeView tree)
                    {
                        if (tree.SelectedItem is BasicFilter f)
                        {
                            pass = f.IsPass;
                        }
                    }
                    Filter fNew = new Filter(false) { IsPass = pass };
                    AddFilter(fNew);
                    fNew.AddProperty(bFiltPaste.Clone(fNew) as BasicFilterProperty);
                }
            }
        }

        /// <summary>
        /// Clears every selection in the tree, nested rows included; it does nothing before
        /// OnLoaded has found the tree.
        /// </summary>
        private void ClearSelection(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (tvFilters != null)
            {
                ClearTreeViewItemsControlSelection(tvFilters.Items, tvFilters.ItemContainerGenerator);
            }
        }

        /// <summary>
        /// Recurses into each row's children before deselecting the row itself. Only rows with a
        /// generated container are visited, because ContainerFromIndex returns null for the others.
        /// </summary>
        void ClearTreeViewItemsControlSelection(ItemCollection ic, ItemContainerGenerator icg)
        {
            if (ic != null && icg != null)
            {
                for (int i = 0; i < ic.Count; i++)
                {
                    if (icg.ContainerFromIndex(i) is TreeViewItem myTreeViewItem)
                    {
                        this.ClearTreeViewItemsControlSelection(myTreeViewItem.Items, myTreeViewItem.ItemContainerGenerator);
                        myTreeViewItem.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Move the selection of the next object in the hierarchy.
        /// </summary>
        /// <param name="ic"><see cref="ItemCollection"/> to browse</param>
        /// <param name="icg"><see cref="ItemContainerGenerator"/> of the <see cref="ItemCollection"/></param>
        private void GetNextItem(ItemCollection ic, ItemContainerGenerator icg)
        {
            // Entry point for the recursive search. If no later row is found, which happens when
            // the last row was selected or nothing was, the last top-level row is selected
            // instead.
            bool found = false, selectNextElement = false;
            GetNextItem(ic, icg, ref found, ref selectNextElement);

            if (!found)
            {
                if (icg.ContainerFromIndex(ic.Count - 1) is TreeViewItem tvItem)
                {
                    tvItem.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Walks rows in display order, each row before its children. The first selected row met is
        /// deselected and sets selectNextElement, and the next unselected row is then selected;
        /// found stops every enclosing loop. E.g. with A{a1,a2}, B and a2 selected: a2 is
        /// deselected, then B is selected.
        /// </summary>
        private void GetNextItem(ItemCollection ic, ItemContainerGenerator icg, ref bool found, ref bool selectNextElement)
        {
            if (ic != null && icg != null)
            {
                for (int i = 0; i < ic.Count && !found; i++)
                {
                    if (icg.ContainerFromIndex(i) is TreeViewItem myTreeViewItem)
                    {
                        if (!myTreeViewItem.IsSelected)
                        {
                            if (selectNextElement)
                            {
                                myTreeViewItem.IsSelected = true;
                                found = true;
                                break;
                            }
                            else
                            {
                                this.GetNextItem(myTreeViewItem.Items, myTreeViewItem.ItemContainerGenerator, ref found, ref selectNextElement);
                            }
                        }
                        else
                        {
                            myTreeViewItem.IsSelected = false;
                            selectNextElement = true;
                            this.GetNextItem(myTreeViewItem.Items, myTreeViewItem.ItemContainerGenerator, ref found, ref selectNextElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Move the selection of the previous object in the hierarchy.
        /// </summary>
        /// <param name="ic"><see cref="ItemCollection"/> to browse</param>
        /// <param name="icg"><see cref="ItemContainerGenerator"/> of the <see cref="ItemCollection"/></param>
        private void GetPreviousItem(ItemCollection ic, ItemContainerGenerator icg)
        {
            // If no earlier row is found, as when the first top-level row was selected or nothing
            // was, the first top-level row is selected.
            bool found = false, selectPreviousElement = false;
            GetPreviousItem(ic, icg, ref found, ref selectPreviousElement);

            if (!found)
            {
                if (icg.ContainerFromIndex(0) is TreeViewItem tvItem)
                {
                    tvItem.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Walks rows in reverse display order: a row's children, last first, come before the row
        /// itself. Deselecting the selected row sets the flag, and the next row met is selected.
        /// E.g. with A{a1,a2}, B and B selected, a2 is selected; with a1 selected, the walk reaches
        /// A and selects it.
        /// </summary>
        private void GetPreviousItem(ItemCollection ic, ItemContainerGenerator icg, ref bool found, ref bool selectPreviousElement)
        {
            if (ic != null && icg != null)
            {
                for (int i = ic.Count - 1; i >= 0 && !found; i--)
                {
                    if (icg.ContainerFromIndex(i) is TreeViewItem myTreeViewItem)
                    {

                        GetPreviousItem(myTreeViewItem.Items, myTreeViewItem.ItemContainerGenerator, ref found, ref selectPreviousElement);
                        if (found)
                        {
                            return;
                        }

                        if (!myTreeViewItem.IsSelected)
                        {
                            if (selectPreviousElement)
                            {
                                myTreeViewItem.IsSelected = true;
                                found = true;
                                break;
                            }
                        }
                        else
                        {
                            myTreeViewItem.IsSelected = false;
                            selectPreviousElement = true;
                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Events

        /// <summary>
        /// Keyboard shortcuts of the tree. The modifier checks use equality, so Ctrl must be the
        /// only modifier held for the Ctrl shortcuts.
        /// </summary>
        private void OnKeyPressed(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.Delete:
                    // Delete pressed inside a value TextBox edits text and must not remove the
                    // rule or property.
                    if (e.Key == System.Windows.Input.Key.Delete && !(e.OriginalSource is TextBox))
                    {
                        if (tvFilters.SelectedItem is Filter f)
                        {
                            DeleteFilter(f);
                        }
                        else if (tvFilters.SelectedItem is BasicFilterProperty p)
                        {
                            DeleteProperty(p);
                        }
                    }
                    break;
                case System.Windows.Input.Key.C:
                    if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
                    {
                        CopyFilter(tvFilters.SelectedItem);
                    }
                    break;
                case System.Windows.Input.Key.V:
                    if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
                    {
                        this.PasteFilter();
                    }
                    break;
                case System.Windows.Input.Key.I:
                    if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
                    {
                        this.PasteProperty(tvFilters.SelectedItem);
                    }
                    break;
                case System.Windows.Input.Key.T:
                    if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
                    {
                        SwitchFilter();
                        e.Handled = true;
                    }
                    break;
                case System.Windows.Input.Key.Down:
                    if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
                    {
                        SetPriority(OptionPriority.kLower);
                    }
                    else
                    {
                        GetNextItem(tvFilters.Items, tvFilters.ItemContainerGenerator);
                        // Marked handled so the TreeView's own arrow navigation does not move the
                        // selection a second time.
                        e.Handled = true;
                    }
                    break;
                case System.Windows.Input.Key.Up:
                    if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
                    {
                        SetPriority(OptionPriority.kHigher);
                    }
                    else
                    {
                        GetPreviousItem(tvFilters.Items, tvFilters.ItemContainerGenerator);
                        e.Handled = true;
                    }
                    break;
                // PageUp and PageDown move the rule to the top or to the lowest allowed position,
                // whatever the modifiers.
                case System.Windows.Input.Key.PageUp:
                    SetPriority(OptionPriority.kHighest);
                    e.Handled = true;
                    break;
                case System.Windows.Input.Key.PageDown:
                    SetPriority(OptionPriority.kLowest);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Gives the row under the pointer keyboard focus before the context menu opens. A
        /// TreeViewItem selects itself when focused, so the menu acts on the clicked row.
        /// </summary>
        private void OnPreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TreeViewItem myTreeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            if (myTreeViewItem != null)
            {
                myTreeViewItem.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Climbs the visual tree from the clicked element and returns null when no TreeViewItem
        /// lies above it, e.g. on empty tree space.
        /// </summary>
        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        /// <summary>
        /// Inserts MAC colons only while typing at the end of the text; when a colon is added, the
        /// caret moves by one. E.g. "0A:1B" at caret 5 gives "0A:1B:" and 6, and "0A:1B2" gives
        /// "0A:1B:2" and 7. Otherwise text and caret return unchanged.
        /// </summary>
        private (string, int) FormatMAC(string mac, int caretIndex)
        {
            if (!string.IsNullOrEmpty(mac) && caretIndex == mac.Length)
            {
                if (kRegexPartialMac.IsMatch(mac))
                {
                    return (mac + ":", caretIndex + 1);
                }

                int macLength = mac.Length;
                if (mac.Length > 2 && kRegexPartialMac.IsMatch(mac.Substring(0, macLength - 1)) && mac[macLength - 1] != ':')
                {
                    return (mac.Insert(macLength - 1, ":"), caretIndex + 1);
                }
            }

            return (mac, caretIndex);
        }

        /// <summary>
        /// Skipped for Delete and Backspace: after deleting a trailing colon, "0A:1B" matches again
        /// and the colon would be re-added at once. Non-MAC property types are skipped too.
        /// </summary>
        private void TryAutoCompleteMAC(FilterProperty filter, System.Windows.Input.Key key, TextBox textBox)
        {
            // MAC formatting
            if (key != System.Windows.Input.Key.Delete && key != System.Windows.Input.Key.Back &&
                        (filter.MyType == FilterType.SrcMac || filter.MyType == FilterType.DestMac))
            {
                (var newMac, var newCaretIndex) = FormatMAC(filter.Value, textBox.CaretIndex);

                // A changed caret shows that FormatMAC inserted a colon; only then are the value
                // and caret written back.
                if (newCaretIndex != textBox.CaretIndex)
                {
                    filter.Value = newMac;
                    textBox.CaretIndex = newCaretIndex;
                }
            }
        }

        /// <summary>
        /// Validates the bound FilterProperty on every key release. Return uses Validate(true), as
        /// losing focus does, and moves the caret to the end. MAC colon insertion runs afterwards
        /// on the validated value.
        /// </summary>
        private void mtbCode_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (sender is TextBox txt)
            {
                if (txt.DataContext is FilterProperty prop)
                {
                    // Validate the message id
                    if (e.Key == System.Windows.Input.Key.Return)
                    {
                        prop.Validate(true);
                        // move the caret to the end of the text box
                        txt.CaretIndex = prop.Value.Length;
                    }
                    else
                    {
                        prop.Validate();
                    }

                    this.TryAutoCompleteMAC(prop, e.Key, txt);
                }
            }
        }

        private void mtbCode_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox txt)
            {
                if (txt.DataContext is FilterProperty prop)
                {
                    // Validate the message id
                    prop.Validate(true);
                }
            }
        }
        #endregion

        #region Changement de priorité

        /// <summary>
        /// Change the priority of the selected filter.
        /// </summary>
        /// <param name="option">new priority</param>
        internal void SetPriority(OptionPriority option)
        {
            // Priority is the rule's position in Filters. A FilterWithoutProperty can't move, and
            // a selected FilterProperty moves its owner rule.
            object selected = tvFilters.SelectedItem;

            if (selected is FilterWithoutProperty)
            {
                return;
            }

            if (selected is FilterProperty prop)
            {
                selected = prop.Owner;
            }

            // Index of the selected rule; when nothing in Filters equals the selection, i ends at
            // Count and nothing moves.
            int i = 0;
            foreach (var f in Filters)
            {
                if (f.Equals(selected))
                {
                    break;
                }
                i++;
            }

            if (i >= Filters.Count)
            {
                return;
            }

            // Downward moves stop at Count - 2, so the last position of Filters is never a target.
            // E.g. with 4 rules, kLower moves 0 to 1 and 1 to 2 but leaves 2 and 3 in place, and
            // kLowest moves any rule, even the one at 3, to index 2.
            int newIdx = i;
            switch (option)
            {
                case OptionPriority.kHighest:
                    newIdx = 0;
                    break;
                case OptionPriority.kLower:
                    newIdx = i < Filters.Count - 2 ? i + 1 : newIdx;
                    break;
                case OptionPriority.kHigher:
                    newIdx = i > 0 ? i - 1 : newIdx;
                    break;
                case OptionPriority.kLowest:
                    newIdx = (Filters.Count > 1) ? Filters.Count - 2 : newIdx;
                    break;
            }

            // Move raises a Move collection change, to which OnFiltersCollectionChanged only
            // responds by renaming; the moved rule is then reselected by item.
            Filters.Move(i, newIdx);

            if (tvFilters.ItemContainerGenerator.ContainerFromItem(selected) is TreeViewItem item)
            {
                item.IsSelected = true;
            }
        }

        #endregion
    }
}
