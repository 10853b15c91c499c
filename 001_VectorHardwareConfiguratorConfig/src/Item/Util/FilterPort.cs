/*
 * Filter property for one physical port. It pairs the Port with the name of its network and an
 * active flag that marks the port as selected. Name and ToString show it as the port name followed
 * by the network in parentheses.
 */
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;

using Vector.HardwareConfigurator.Model.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Util
{
    public class FilterPort : BasicFilterProperty
    {
        [DirtyCfg]
        public bool IsActiv
        {
            get => mIsActiv;
            set => Set(ref mIsActiv, value);
        }

        public Port MyPort { get;private set; }

        public string MyNetwork { get; set; }

        public string Name
        {
            // Port "P1" on network "Net A" yields "P1 (Net A)"; with MyNetwork unset, the
            // parentheses are empty.
            get => MyPort.Name + " (" + MyNetwork + ")";
        }

        public FilterPort(Port port, Filter owner) : base(FilterType.Port, owner)
        {
            // MyNetwork and IsActiv are not set here, so callers fill MyNetwork through an object
            // initializer and the port starts inactive.
            MyPort = port;
        }

        /// <summary>
        /// MyNetwork is copied by both copy constructors, so copies show the same network in
        /// Name.
        /// </summary>
        public FilterPort(FilterPort src, Filter owner) : base(src, owner)
        {
            MyPort = src.MyPort;
            MyNetwork = src.MyNetwork;
            IsActiv = src.IsActiv;
        }

        public FilterPort(FilterPort src) : base(src)
        {
            MyPort = src.MyPort;
            MyNetwork = src.MyNetwork;
            IsActiv = src.IsActiv;
        }

        public override object Clone()
        {
            return new FilterPort(this);
        }
        public override object Clone(Filter owner)
        {
            return new FilterPort(this, owner);
        }

        internal void Update(FilterPort value)
        {
            base.Update(value);
            // Replaces the port, network and active flag in place, after the base copies the type;
            // Owner stays the same.
            MyPort = value.MyPort;
            MyNetwork = value.MyNetwork;
            IsActiv = value.IsActiv;
        }

        public override string ToString()
        {
            return Name;
        }

        private bool mIsActiv;
     }
}
