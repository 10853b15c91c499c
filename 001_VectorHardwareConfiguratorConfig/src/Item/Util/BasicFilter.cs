/*
 * Base for pass or stop filter rules. Each rule holds a list of filter properties, a name, a pass
 * flag and a display name built from the last two. Setting Name or IsPass rebuilds ShownName as
 * "Pass " or "Stop " followed by the name. The copy constructor copies ShownName last, so the
 * source's display text replaces the one rebuilt from its name and flag. Subclasses supply Clone
 * and Contains.
 */
using System.Collections.ObjectModel;

using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

using Vector.HardwareConfigurator.Model.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Util
{
    public abstract class BasicFilter : NotifyPropertyChanged, System.ICloneable
    {
        private string mShownName;

        private string mName;

        private bool isPass;

        // modify isExpanded only by gui, not by code!!!
        private bool mIsExpanded = true;

        public ObservableCollection<BasicFilterProperty> Filters { get; set; } = new ObservableCollection<BasicFilterProperty>();

        public BasicFilter(bool pass = true, byte prio = 255)
        {
            IsPass = pass;
        }

        public BasicFilter(BasicFilter src)
        {
            IsPass = src.IsPass;
            Name = src.Name;
            ShownName = src.ShownName;
        }
        public abstract object Clone();

        public bool IsExpanded
        {
            get => mIsExpanded;
            set => SetField(ref mIsExpanded, value);
        }

        public string ShownName
        {
            get => mShownName;
            set => SetField(ref mShownName, value);
        }

        public string Name
        {
            get => mName;
            set
            {
                SetField(ref mName, value);
                // Reads Name after storing it, so IsPass false with Name "Rule1" gives "Stop
                // Rule1", and a null name gives "Stop ".
                ShownName = isPass ? "Pass " + Name : "Stop " + Name;
            }
        }

        public bool IsPass
        {
            get => isPass;
            set
            {
                SetField(ref isPass, value);
                ShownName = isPass ? "Pass " + Name : "Stop " + Name;
            }
        }

        public abstract bool Contains(FilterType type);
    }
}
