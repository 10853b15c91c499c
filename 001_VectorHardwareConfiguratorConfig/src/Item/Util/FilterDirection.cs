/*
 * Filter property that tests traffic direction. It starts as PortToHost, and every constructor
 * marks it valid. GenerateEqual turns it into an Equal condition keyed by the property's type
 * name.
 */
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.Model.AbstractDataModel;

using Vector.HardwareConfigurator.Model.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Util
{
    public class FilterDirection : BasicFilterProperty
    {
        [DirtyCfg]
        public Dir Direction
        {
            get => mDirection;
            set => Set(ref mDirection, value);
        }

        public FilterDirection(Filter owner) : base(FilterType.Direction, owner)
        {
            // Default for a new rule. IsValid is set here because the base leaves it false.
            Direction = Dir.PortToHost;
            IsValid = true;
        }

        public FilterDirection(FilterDirection src, Filter owner) : base(src, owner)
        {
            Direction = src.Direction;
            IsValid = true;
        }

        public FilterDirection(FilterDirection src) : base(src)
        {
            Direction = src.Direction;
            IsValid = true;
        }

        public override object Clone()
        {
            return new FilterDirection(this);
        }
        public override object Clone(Filter owner)
        {
            return new FilterDirection(this, owner);
        }

        internal void Update(FilterDirection value)
        {
            // The base copies the type first, then the direction is taken over; Owner is not
            // changed.
            base.Update(value);
            Direction = value.Direction;
        }

        public override string ToString()
        {
            return "To string to specify in code";
        }

        public Equal GenerateEqual()
        {
            var rslt = new Equal();
            // Field is the enum member name of MyType, which is "Direction" for a property built
            // by the first constructor; Value is the direction name, such as "PortToHost".
            rslt.Field = MyType.ToString();
            rslt.Value = Direction.ToString();
            return rslt;
        }

        private Dir mDirection;
    }
}
