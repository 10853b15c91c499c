/*
 * Supplies the WPF commands behind the filter configuration context menu. Each command keeps the
 * FilterTemplate it was built with and, on Execute, turns the command parameter into a target for
 * one of that template's operations. Delete, Copy and PasteProperty find a TreeView from a Grid or
 * TreeView parameter and pass on its selected item. PasteFilter ignores the parameter, and
 * SetPriority maps a MenuItem header to an OptionPriority.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Resource.Template
{
    /// <summary>
    /// Base for the menu commands: subclasses supply only Execute and act through Owner, the
    /// template passed to the constructor.
    /// </summary>
    public abstract class FilterConfigurationContextMenuCommand : ICommand
    {
        protected FilterTemplate Owner { get; set; }

        protected bool Value { get; set; }

        public FilterConfigurationContextMenuCommand(FilterTemplate parent)
        {
            Owner = parent;
        }

        public event EventHandler CanExecuteChanged;
        
        /// <summary>
        /// Returns true for any parameter, so this command never reports itself as unavailable.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);
    }

    public class DeleteFilter : FilterConfigurationContextMenuCommand
    {
        public DeleteFilter(FilterTemplate parent) : base(parent)
        {
        }

        /// <summary>
        /// A Grid parameter is searched for a TreeView through Search.FindChild. Any other
        /// parameter type, or a Grid that yields no TreeView, ends the call with no effect. A
        /// selected Filter goes to DeleteFilter and a selected BasicFilterProperty goes to
        /// DeleteProperty; any other selection, or none, does nothing.
        /// </summary>
        public override void Execute(object parameter)
        {
            TreeView treeView = null;
            if (parameter is Grid grid)
            {
                treeView = Search.FindChild<TreeView>(grid);
            }
            else if (parameter is TreeView)
            {
                treeView = parameter as TreeView;
            }

            if (treeView == null)
                return;

            if (treeView.SelectedItem is Filter filter)
            {
                Owner.DeleteFilter(filter);
            }
            else if (treeView.SelectedItem is BasicFilterProperty filterProperty)
            {
                Owner.DeleteProperty(filterProperty);
            }
        }
    }

    public class CopyFilter : FilterConfigurationContextMenuCommand
    {
        public CopyFilter(FilterTemplate parent) : base(parent)
        {
        }

        public override void Execute(object parameter)
        {
            TreeView treeView = null;
            if (parameter is Grid grid)
            {
                treeView = Search.FindChild<TreeView>(grid);
            }
            else if (parameter is TreeView)
            {
                treeView = parameter as TreeView;
            }

            if (treeView == null)
                return;

            // The selected item is passed on without a type check and is null when nothing is
            // selected.
            Owner.CopyFilter(treeView.SelectedItem);
        }
    }

    public class PasteFilter : FilterConfigurationContextMenuCommand
    {
        public PasteFilter(FilterTemplate parent) : base(parent)
        {
        }

        /// <summary>
        /// Pastes through the template without reading the parameter or any tree selection.
        /// </summary>
        public override void Execute(object parameter)
        {
            Owner.PasteFilter();
        }
    }

    public class PasteProperty : FilterConfigurationContextMenuCommand
    {
        public PasteProperty(FilterTemplate parent) : base(parent)
        {
        }

        public override void Execute(object parameter)
        {
            TreeView treeView = null;
            if (parameter is Grid grid)
            {
                treeView = Search.FindChild<TreeView>(grid);
            }
            else if (parameter is TreeView)
            {
                treeView = parameter as TreeView;
            }

            if (treeView == null)
                return;

            // Unlike DeleteFilter, this makes no type check: the selected item, possibly null,
            // goes straight to the template.
            Owner.PasteProperty(treeView.SelectedItem);
        }
    }

    public class SetPriority : FilterConfigurationContextMenuCommand
    {
        public SetPriority(FilterTemplate parent) : base(parent)
        {
        }

        public override void Execute(object parameter)
        {
            if (parameter is MenuItem menuItem)
            {
                // kHighest also stands when the header matches none of the four resource strings.
                // For example, a header equal to TemplateResources.PrioLower yields kLower. A
                // parameter that is not a MenuItem sets nothing.
                var option = OptionPriority.kHighest;
                if (menuItem.Header as string == TemplateResources.PrioHighest)
                {
                    option = OptionPriority.kHighest;
                }
                else if (menuItem.Header as string == TemplateResources.PrioHigher)
                {
                    option = OptionPriority.kHigher;
                }
                else if (menuItem.Header as string == TemplateResources.PrioLower)
                {
                    option = OptionPriority.kLower;
                }
                else if (menuItem.Header as string == TemplateResources.PrioLowest)
                {
                    option = OptionPriority.kLowest;
                }

                Owner.SetPriority(option);
            }
        }
    }
}
