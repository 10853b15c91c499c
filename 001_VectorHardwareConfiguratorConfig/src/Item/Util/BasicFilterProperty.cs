/*
 * Base for one property of a filter rule, holding the owning Filter, the FilterType it tests and a
 * validity flag that subclasses set. The three constructors build a fresh property, a copy
 * attached to another owner, and a plain copy that keeps the source's owner.
 */
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;

using Vector.HardwareConfigurator.Model.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Util
{
    public abstract class BasicFilterProperty : DirtyCfgObservableObject, System.ICloneable
    {
        public Filter Owner { get; private set; }

        public BasicFilterProperty(FilterType type, Filter owner)
        {
            Owner = owner;
            MyType = type;
        }

        public BasicFilterProperty(BasicFilterProperty src, Filter rule)
        {
            Owner = rule;
            MyType = src.MyType;
        }

        public BasicFilterProperty(BasicFilterProperty src)
        {
            Owner = src.Owner;
            MyType = src.MyType;
        }

        public FilterType MyType
        {
            get => myType;
            set => Set(ref myType, value);
        }

        public bool IsValid
        {
            get => mIsValid;
            set => Set(ref mIsValid, value);
        }

        /// <summary>
        /// Copies only the type; subclasses call this first and then copy their own fields, while
        /// Owner and IsValid stay as they are.
        /// </summary>
        internal void Update(BasicFilterProperty value)
        {
            if (MyType != value.MyType)
            {
                MyType = value.MyType;
            }
        }

        public abstract object Clone(Filter owner);
        public abstract object Clone();

        private FilterType myType;

        private bool mIsValid;
    }
}
