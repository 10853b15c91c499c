/*
 * Holds the channel modes offered for one PhysicalPort and the selected one, whose property
 * carries the DirtyCfg attribute. Entries are added with AddItem, then chosen by item, by index or
 * by matching speed, connector, clock role and auto-negotiation, where a failed match falls back
 * to the first entry. Each assignment of the selection records the previous value, so
 * CancelLastChanges can undo one step. Items must be added before any fallback selection, because
 * those read ItemSource[0].
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Plugins;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Util
{
    public class MyChannelModeCollection : DirtyCfgObservableObject
    {
        /// <summary>
        /// Only one level deep: with A selected, choosing B stores A here; cancelling restores A
        /// and stores B, so a second cancel brings back B.
        /// </summary>
        private VChannelMode LastValue;
        public bool DoCancel { get; private set; }
        public ObservableCollection<VChannelMode> ItemSource { get; set; }

        private VChannelMode mItemSelected;
        [DirtyCfg]
        public VChannelMode ItemSelected
        {
            get { return mItemSelected; }
            set
            {
                // Recorded on every assignment, even when the value equals the current one, in
                // which case a later cancel keeps the current value.
                LastValue = mItemSelected;
                Set(ref mItemSelected, value);
            }
        }

        private PhysicalPort mOwner;
        public PhysicalPort Owner
        {
            get { return mOwner; }
            set { Set(ref mOwner, value); }
        }

        public MyChannelModeCollection(PhysicalPort owner)
        {
            ItemSource = new ObservableCollection<VChannelMode>();
            Owner = owner;
        }

        public void AddItem(VChannelMode item)
        {
            // Duplicates, as judged by Contains on the collection, are ignored, so adding the same
            // mode twice leaves one entry.
            if (!ItemSource.Contains(item))
            {
                ItemSource.Add(item);
            }
        }

        public void SelectItem(VChannelMode item)
        {
            if (item != null)
            {
                ItemSelected = item;
            }
            else
            {
                // A null item selects the first entry; on an empty ItemSource this indexer throws
                // ArgumentOutOfRangeException.
                ItemSelected = ItemSource[0];
            }
        }

        public void SelectItem(int index)
        {           
            // The index is not range-checked here; the collection's indexer throws for a value
            // outside 0..Count-1.
            ItemSelected = ItemSource[index];
        }

        /// <summary>
        /// True only for an automotive (DSUB or BASEBP) connector whose clock role is auto-detect; ItemSelected
        /// must not be null.
        /// </summary>
        public bool IsMasterSlaveAutoDetect()
        {
            if ((ItemSelected.Connector == ConnectorType.DSUB || ItemSelected.Connector == ConnectorType.BASEBP) 
                && ItemSelected.MasterSlave == BrClockType.Auto)
                return true;
            else
                return false;
        }

        internal void SelectItem(SpeedType speed, PhyType phyType, ConnectorType Connector, 
                                BrClockType? masterSlave, AutoNegotiationCapability? autoNegotiation)
        {
            VChannelMode item;
            // For AutoNegotiationSpeed the candidate's own AutoNegotiation value is ignored and
            // only phy type, connector, clock role and speed must match; for any other value it
            // must match too.
            if(autoNegotiation == AutoNegotiationCapability.AutoNegotiationSpeed)
            {
                item = ItemSource.FirstOrDefault(a =>
                                a.PhyType == phyType &&
                                a.Connector == Connector &&
                                a.MasterSlave == masterSlave &&
                                a.Speed == speed);
            }
            else
            {
                item = ItemSource.FirstOrDefault(a =>
                                a.PhyType == phyType &&
                                a.Connector == Connector &&
                                a.MasterSlave == masterSlave &&
                                a.Speed == speed &&
                                a.AutoNegotiation == autoNegotiation);
            }
            // When nothing matches, the first entry is taken, so the selection is never left
            // unchanged by a failed lookup.
            if (item == null)
            {
                item = ItemSource[0];
            }
            ItemSelected = item;
        }

        /// <summary>
        /// Unlike the overload above, PhyType is not compared, and a DSUB entry also matches a
        /// requested BASEBP connector (not the reverse). FirstOrDefault keeps ItemSource order, so
        /// a DSUB entry listed before an exact BASEBP entry wins.
        /// </summary>
        internal void SelectItem(SpeedType speed, ConnectorType Connector, 
                                 BrClockType? masterSlave, AutoNegotiationCapability? autoNegotiation)
        {
            VChannelMode item = null;
            if (autoNegotiation == AutoNegotiationCapability.AutoNegotiationSpeed)
            {
                item = ItemSource.FirstOrDefault(a =>
                                 ((a.Connector == Connector) || 
                                 ((a.Connector == ConnectorType.DSUB) && (Connector == ConnectorType.BASEBP))) &&
                                 a.MasterSlave == masterSlave &&
                                 a.Speed == speed);
            }
            else
            {
                item = ItemSource.FirstOrDefault(a =>
                                        ((a.Connector == Connector) || 
                                        ((a.Connector == ConnectorType.DSUB) && (Connector == ConnectorType.BASEBP))) && 
                                        a.MasterSlave == masterSlave && 
                                        a.Speed == speed && 
                                        a.AutoNegotiation == autoNegotiation);
            }
            if (item == null)
            {
                ItemSelected = ItemSource[0];
            }
            else
            {
                ItemSelected = item;
            }
        }

        /// <summary>
        /// After a single assignment since construction LastValue is still null, so cancelling then
        /// leaves ItemSelected null.
        /// </summary>
        internal void CancelLastChanges()
        {
            ItemSelected = LastValue;
        }
    }
}
