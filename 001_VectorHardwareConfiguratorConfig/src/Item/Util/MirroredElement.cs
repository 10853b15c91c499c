/*
 * Pairs a Port with a flag saying whether it is mirrored, so that both can be bound together as
 * one item; each property is stored through SetField of the NotifyPropertyChanged base.
 */
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Util
{
    public class MirroredElement : NotifyPropertyChanged
    {
        private Port mPort;
        public Port Port
        {
            get { return mPort; }
            set
            {
                SetField(ref mPort, value);
            }
        }

        private bool mIsMirrored;
        public bool IsMirrored
        {
            get { return mIsMirrored; }
            set
            {
                SetField(ref mIsMirrored, value);
            }
        }

        /// <summary>
        /// The constructor assigns through the property setters, so the initial values go through
        /// SetField just as later changes do.
        /// </summary>
        public MirroredElement(Port p, bool b)
        {
            Port = p;
            IsMirrored = b;
        }
    }
}
