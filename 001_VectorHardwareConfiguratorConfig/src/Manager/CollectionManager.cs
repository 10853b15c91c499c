/*
 * Keeps a settable observable collection of networks on a Singleton subclass, so bound views see
 * items being added and removed.
 */
using System.Collections.ObjectModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Manager
{
    public sealed class CollectionManager : Singleton<CollectionManager>
    {
        public ObservableCollection<Network> Networks { get; set; }
    }
}
