/*
 * Holds a list of uplink types without duplicates and the selected type, which stays null until a
 * SelectItem overload sets it.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

using Vector.Networkinterfaces.ConfigData.Uplink;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Util
{
    public class ConnectionsTypes : NotifyPropertyChanged
    {
        public ObservableCollection<Vector.Networkinterfaces.ConfigData.Uplink.UplinkType> ItemSource { get; set; }

        public Vector.Networkinterfaces.ConfigData.Uplink.UplinkType? ItemSelected
        {
            get => mItemSelected;
            set => SetField(
                ref mItemSelected,
                value);
        }

        public ConnectionsTypes()
        {
            ItemSelected = null;
            ItemSource = new ObservableCollection<Vector.Networkinterfaces.ConfigData.Uplink.UplinkType>();
        }

        public void AddItem(Vector.Networkinterfaces.ConfigData.Uplink.UplinkType item)
        {
            // Items already present are skipped, so adding the same uplink type twice leaves one
            // entry.
            if (!ItemSource.Contains(item))
            {
                ItemSource.Add(item);
            }
        }

        public void SelectItem(Vector.Networkinterfaces.ConfigData.Uplink.UplinkType item)
        {
            // Membership is not checked, so a type that is not in ItemSource can still become the
            // selection.
            this.ItemSelected = item;
        }

        public void SelectItem(int index)
        {
            // The index must lie in 0..Count-1; any other value makes the collection indexer throw
            // ArgumentOutOfRangeException.
            this.ItemSelected = ItemSource[index];
        }

        public bool Contains(UplinkType searched)
        {
            return ItemSource.Contains(searched);
        }

        private UplinkType? mItemSelected;
    }
}
