/*
 * Offers the values of an enum type as a selectable list with one selected value, marked with the
 * DirtyCfg attribute. The default constructor fills the list with every value of T and selects the
 * first; the copy constructor copies another instance's list and selection. SubsetTo narrows the
 * list afterwards, and the SelectItem overloads choose by value or by position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using System.Resources;
using Vector.HardwareConfigurator.Model.AbstractDataModel;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Util
{
    public class SelectableEnum<T> : DirtyCfgObservableObject where T : struct, IConvertible
    {

        public ObservableCollection<T> ItemSource { get; set; }
        private T mItemSelected;

        [DirtyCfg]
        public T ItemSelected
        {
            get
            {
                return mItemSelected;
            }
            set
            {
                Set(ref mItemSelected, value);
            }
        }

        /// <summary>
        /// Initialize selectable list with all values of the enum.
        /// </summary>
        public SelectableEnum()
        {
            // The struct and IConvertible constraints still admit types such as int, so the enum
            // requirement is checked at run time.
            if (!typeof(T).IsEnum) throw new ArgumentException("T must be an enumerated type");
            ItemSource = new ObservableCollection<T>();

            // Enum.GetValues lists values in order of their underlying value; names sharing a
            // value give equal entries that AddItem keeps once.
            Array values = Enum.GetValues(typeof(T));
            foreach (var value in values)
            {
                AddItem((T)value);
            }

            // An enum with no members leaves ItemSource empty, and this call then throws.
            SelectItem(0);
        }

        /// <summary>
        /// Initialize selectable list based on another list.
        /// </summary>
        /// <param name="src">Source list.</param>
        public SelectableEnum(SelectableEnum<T> src)
        {
            if (!typeof(T).IsEnum) throw new ArgumentException("T must be an enumerated type");
            ItemSource = new ObservableCollection<T>();

            // Items are copied into a new collection, so later SubsetTo calls on either instance
            // do not affect the other.
            foreach (var value in src.ItemSource)
            {
                AddItem(value);
            }
            ItemSelected = src.ItemSelected;
        }

        /// <summary>
        /// Adds an item to ItemSource if it is not contained yet.
        /// </summary>
        /// <param name="item"></param>
        private void AddItem(T item)
        {
            if (!ItemSource.Contains(item))
            {
                ItemSource.Add(item);
            }
        }

        /// <summary>
        /// Select item by Id.
        /// </summary>
        public void SelectItem(T item)
        {
            // The value is not checked against ItemSource, so a value outside the current list can
            // be selected.
            ItemSelected = item;
        }

        /// <summary>
        /// Select item by Index.
        /// </summary>
        public void SelectItem(int index)
        {
            ItemSelected = ItemSource[index];
        }

        public bool Contains(T searched)
        {
            return ItemSource.Contains(searched);
        }

        public void SubsetTo(List<T> subset)
        {
            // ItemSelected is not changed here and may name a value absent from the new list;
            // duplicates in subset are kept once.
            ItemSource.Clear();
            foreach(T item in subset)
            {
                AddItem(item);
            }
        }
    }
}
