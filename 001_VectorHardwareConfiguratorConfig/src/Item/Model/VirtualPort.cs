using System;
using System.Collections.Generic;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationInterface.AllUserControl;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.Networkinterfaces.ConfigData;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Model
{
    [Serializable]
    public class VirtualPort : Port, ISelectableModel, IDynamicPropertyStateProvider
    {
        /// <summary>
        /// The base name which is displayed in the TreeView for the Port and used as default for PortName
        /// </summary>
        protected override string mDefaultName => "Port_1";

        /// <summary>
        /// The default VirtualPort constructor.
        /// </summary>
        public VirtualPort()
            :base(false)
        {
            // Name plus a new GUID, so every port, copies included, gets a distinct UID.
            UID = Name + Guid.NewGuid().ToString();
        }
        
        /// <summary>
        /// The copy VirtualPort constructor.
        /// </summary>
        public VirtualPort(VirtualPort port) : base(port)
        {
            // A copy never inherits the source UID.
            UID = Name + Guid.NewGuid().ToString();
        }

        public VirtualPort Clone()
        {
            return new VirtualPort(this);
        }
        
        public bool GetPropertyIsEnabled(string propertyName)
        {
            switch (propertyName)
            {
                case "Membership":
                case "ForceTagging":
                case "Untag":
                {
                    // VLAN-related settings can be edited only on ports linked to a Switch.
                    return (LinkedToSegment != null && LinkedToSegment is Switch);
                }

                default:
                    break;
            }

            return true;
        }

        public bool GetPropertyVisibility(string propertyName)
        {
            return true;
        }

        public override List<string> GetFilterProperty()
        {
            return FilterProperty;
        }

        /// <summary>
        /// Gets the VirtualPort with next index to this Port. Null if there are none.
        /// </summary>
        /// <returns>Return Port or NULL</returns>
        public override ISelectableModel GetNext()
        {
            // The loop stops before the last element, so the last port, or one not in the list,
            // gives null. LinkedToSegment must not be null.
            for (int index = 0; index < LinkedToSegment.VirtualPorts.Count - 1; index++)
            {
                if (LinkedToSegment.VirtualPorts.ElementAt(index) == this)
                {
                    return LinkedToSegment.VirtualPorts.ElementAt(index+1);
                }
            }

            return null;
        }

        /// <summary>
        /// True if there is a VirtualPort with a bigger id in the collection
        /// </summary>
        public override bool HasNext()
        {
            // Same scan as GetNext: true unless this is the last port or not in the collection.
            for (int index = 0; index < LinkedToSegment.VirtualPorts.Count - 1; index++)
            {
                if (LinkedToSegment.VirtualPorts.ElementAt(index) == this)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the VirtualPort with lower index to this Port. Null if there are none.
        /// </summary>
        /// <returns>Return Port or null</returns>
        public override ISelectableModel GetPrevious()
        {
            // Scans downward and stops before index 0, so the first port has no previous port.
            for (int index = LinkedToSegment.VirtualPorts.Count - 1; index > 0; index--)
            {
                if (LinkedToSegment.VirtualPorts.ElementAt(index) == this)
                {
                    return LinkedToSegment.VirtualPorts.ElementAt(index - 1);
                }
            }

            return null;
        }

        /// <summary>
        /// True if there is a VirtualPort with a smaller id in the collection
        /// </summary>
        public override bool HasPrevious()
        {
            for (int index = LinkedToSegment.VirtualPorts.Count - 1; index > 0; index--)
            {
                if (LinkedToSegment.VirtualPorts.ElementAt(index) == this)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the base PhysicalPort
        /// </summary>
        public override ISelectableModel GetSister()
        {
            // The sister is always the first physical port of the linked segment, whichever
            // virtual port asks.
            if (LinkedToSegment.PhysicalPorts.Count > 0)
            {
                return LinkedToSegment.PhysicalPorts.ElementAt(0);
            }
            return null;
        }

        /// <summary>
        /// True if there is a PhysicalPort in the collection
        /// </summary>
        public override bool HasSister()
        {
            return LinkedToSegment.PhysicalPorts.Count > 0;
        }
    }
}
