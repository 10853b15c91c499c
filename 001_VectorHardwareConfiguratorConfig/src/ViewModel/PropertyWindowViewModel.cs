/*
 * Shows in the property window whatever the selection service last added to its Selection
 * collection. On an Add, the first new item becomes Source and its filter list becomes Filter,
 * provided the item is an ISelectableModel. Any other change to the selection clears Source.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Vector.HardwareConfigurator.ConfigurationInterface.ViewModel
{
    public class PropertyWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Exposed for binding; this class itself only stores it.
        /// </summary>
        public ILayoutService LayoutService { get; private set; }
      
        public object Source
        {
            get
            {
                return mSource;
            }
            set
            {
                Set(ref mSource, value);
            }
        }
        /// <summary>
        /// Holds the property names returned by GetFilterProperty for the current source.
        /// </summary>
        public List<string> Filter
        {
            get
            {
                return mFilter;
            }
            set
            {
                Set(ref mFilter, value);
            }
        }
        private readonly ISelectionService mSelectionService;
        private object mSource;
        private List<string> mFilter;
        public PropertyWindowViewModel(ISelectionService selectionService, ILayoutService layoutService)
        {
            mSelectionService = selectionService;
            LayoutService = layoutService;
            mSelectionService.Selection.CollectionChanged += Selection_CollectionChanged;

        }


        private void Selection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs on the thread that raised the event, so Source and Filter change in the
            // order in which the events arrive.
            if (Equals(NotifyCollectionChangedAction.Add, e.Action))
            {
                object addedItem = e.NewItems[0];
                if (addedItem is ISelectableModel)
                {
                    ISelectableModel item = addedItem as ISelectableModel;
                    Source = item;
                    Filter = item.GetFilterProperty();
                }
            }
            else
            {
                // Remove, Replace, Move and Reset all clear Source but leave Filter at its last
                // value.
                Source = null;
            }
        }
    }
}
