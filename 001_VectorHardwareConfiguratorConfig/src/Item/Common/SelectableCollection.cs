/*
 * Holds a list of items and one selected item. The selection is marked DirtyCfg, so changing it
 * fires the dirty-configuration event. Adding and removing items keep the selection inside the
 * list, falling back to the first item, or to default(T) when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Common
{
    public class SelectableCollection<T> : DirtyCfgObservableObject
    {
		private T mItemSelected = default(T);

		[Common.DirtyCfg]
		public T ItemSelected
		{
			get => this.mItemSelected;
			set => Set(ref mItemSelected, value);
		}
		public ObservableCollection<T> ItemSource { get; set; } = new ObservableCollection<T>();

		public void AddItem(T item)
        {
            // Duplicates are ignored, so adding an item twice only re-sorts the list.
            if (!ItemSource.Contains(item))
                ItemSource.Add(item);
            // Replaces the collection with a sorted copy and announces it, so bindings move to the
            // new ItemSource instance; T must be comparable or sorting throws.
            ItemSource = new ObservableCollection<T>(ItemSource.OrderBy(x => x));
            RaisePropertyChanged("ItemSource");
            // For example, adding to an empty list selects the new item.
            if (!ItemSource.Contains(ItemSelected))
                ItemSelected = ItemSource.FirstOrDefault();
        }

        public void RemoveItem(T item)
        {
            // Removing does not re-sort the list, and it keeps the same ItemSource instance.
            if (ItemSource.Contains(item))
                ItemSource.Remove(item);
            // When the selected item is removed, the selection moves to the first remaining item,
            // or to default(T) if none remain.
            if (!ItemSource.Contains(ItemSelected))
                ItemSelected = ItemSource.FirstOrDefault();
        }

		/// <summary>
		/// Unlike RemoveItem, an unknown item throws instead of being ignored.
		/// </summary>
		public void SelectItem(T item)
		{
			if (ItemSource.Contains(item))
				ItemSelected = item;
			else
				throw new Exception(string.Format("item {0} not found in list", item));
		}

		public void SelectItem(int index)
		{
			if (index >= 0 && index < ItemSource.Count)
				ItemSelected = ItemSource[index];
			else
				throw new Exception(string.Format("index {0} out of range", index));
		}
        public bool Contains(T searched)
        {
            return ItemSource.Contains(searched);
        }
        /// <summary>
        /// The result is sorted and free of duplicates; an empty subset leaves ItemSelected
        /// unchanged even though the list is empty.
        /// </summary>
        public void SubsetTo(List<T> subset)
        {
            ItemSource.Clear();
            foreach (var item in subset)
                AddItem(item);
        }
    }
}
