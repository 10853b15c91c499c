/*
 * Keeps filter properties in a list sorted by FilterType, with at most one entry per type when
 * they are added through AddProperty. Each addition is first checked by a shared filter service.
 * Copying runs through the copy constructor, which clones every source property against the new
 * filter and re-adds it under the same checks. FilterWithoutProperty is built with the same
 * arguments as Filter(true), holds no properties, reports no types and returns null from Clone.
 */
using System;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.Model.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Obsolete;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Model
{
    public class Filter : BasicFilter
    {
        /// <summary>
        /// Taken from the FilterServiceProvider singleton when each filter is created; AddProperty
        /// consults it before changing the list.
        /// </summary>
        private readonly IFilterService mFilterService = Singleton<FilterServiceProvider>.Instance.FilterService;

        #region Methods

        public override object Clone()
        {
            return new Filter(this);
        }

        /// <summary>
        /// pass sets IsPass; the default false gives a stop filter. 255 is passed through to the base
        /// filter unchanged.
        /// </summary>
        public Filter(bool pass = false) : base(pass, 255) { }

        public Filter(Filter src)
            :base(src)
        {
            // Each property is cloned with the new filter as its owner and goes through
            // AddProperty, so a property the service rejects is left out of the copy.
            foreach (BasicFilterProperty filterProperty in src.Filters)
            {
                AddProperty(filterProperty.Clone(this) as BasicFilterProperty);
            }
        }

        public override bool Contains(FilterType type)
        {
            foreach (BasicFilterProperty obj in this.Filters)
            {
                if (type == obj.MyType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Overwrites only the first entry of that type and keeps its position; does nothing if no
        /// entry has the type.
        /// </summary>
        public void Replace(FilterType type, BasicFilterProperty newFilter)
        {
            for (int i = 0; i < Filters.Count; i++)
            {
                if (type == Filters[i].MyType)
                {
                    Filters[i] = newFilter;
                    return;
                }
            }
        }

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public BasicFilterProperty GetProperty(FilterType type)
        {
            foreach (BasicFilterProperty property in this.Filters)
            {
                if (type == property.MyType)
                {
                    return property;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds the property.
        /// </summary>
        /// <param name="property">The property.</param>
        public void AddProperty(BasicFilterProperty property)
        {
            // A property that takes a port's filters past the byte budget is left out.
            if (!mFilterService.CanAddProperty(this, property))
            {
                return;
            }

            // Walks to the first entry whose type is not below the new one and inserts there,
            // keeping the list ascending: with entries of types A and C where A < B < C, adding B
            // lands at index 1.
            if (!Contains(property.MyType))
            {
                int index = 0;
                while ((index < Filters.Count) && (Filters[index].MyType < property.MyType))
                {
                    index++;
                }
                Filters.Insert(index, property);
            }
            else
            {
                // An entry of the same type is overwritten in place, so this path never stores a
                // type twice.
                Replace(property.MyType, property);
            }
        }
        #endregion
    }

    public class FilterWithoutProperty : BasicFilter
    {
        #region Methods
        public FilterWithoutProperty() : base(true, 255) { }

        public override object Clone()
        {
            return null;
        }

        public override bool Contains(FilterType type)
        {
            return false;
        }
        #endregion
    }
}
