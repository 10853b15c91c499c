/*
 * Holds the collection of networks that each Network reads to keep its name unique among its
 * siblings.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.Model.SerializerXML;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Model
{
    public class Layout
    {
        public ObservableCollection<Network> Networks = new ObservableCollection<Network>();

        /// <summary>
        /// Stores the caller's collection itself, not a copy, so later additions to it are seen
        /// here.
        /// </summary>
        public Layout(ObservableCollection<Network> networks)
        {
            Networks = networks;
        }
    }
}
