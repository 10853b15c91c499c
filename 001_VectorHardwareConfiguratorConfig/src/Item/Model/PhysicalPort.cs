/*
 * Models a numbered physical connector that can join a segment, adding a channel-mode selection
 * and a legacy-mode switch to the port behaviour shared with other ports. The property grid asks
 * GetPropertyVisibility and GetPropertyIsEnabled which of these to show or unlock. Any change in
 * the channel mode re-raises the legacy-mode notification, so its enabled state is read again.
 * Navigation walks the owning segment's PhysicalPorts list, and the segment's first virtual port
 * is treated as this port's sibling.
 */
using System;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationInterface.AllUserControl;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Model
{
    [Serializable]
    public class PhysicalPort : Port, IDynamicPropertyStateProvider
    {
        private bool mActivateLegacyMode;
        private Util.MyChannelModeCollection mChannelMode;

        /// <summary>
        /// The optional name becomes the connector label; without it the label is the number as
        /// text. For example, (3, false) gives the label "3" and the display name "Port3".
        /// </summary>
        public PhysicalPort(int physicalPortNumber, bool supportVlan, string name = null) : base(supportVlan)
        {
            PhysicalPortNumber = name ?? physicalPortNumber.ToString();
            PhysicalPortNumberAsInt = physicalPortNumber;
            // Needed because the base constructor read mDefaultName before PhysicalPortNumberAsInt
            // was assigned, so the name then read "Port0"; reassigning here yields "Port" plus the
            // real number.
            Name = mDefaultName;
            // The UID joins the prefix, the number and a fresh GUID, so two ports with the same
            // number still get distinct ids.
            UID = "Port" + PhysicalPortNumberAsInt + Guid.NewGuid().ToString();
            SupportLegacyMode = false;
            ActivateLegacyMode = false;
            // The collection receives this port as its owner. Subscribing here lets
            // ChannelModeChanged refresh the legacy-mode state whenever the selection changes.
            ChannelMode = new Util.MyChannelModeCollection(this);
            ChannelMode.PropertyChanged += ChannelModeChanged;
        }

        protected override sealed string mDefaultName => "Port" + PhysicalPortNumberAsInt;
        public bool SupportLegacyMode { get; set; }

        #region Public Attributes

        /// <summary>
        /// Activate one or more physical port for one virtual port
        /// </summary>
        [Common.DirtyCfg]
        [System.ComponentModel.Category("General")]
        [System.ComponentModel.DisplayName("Activate Legacy Mode")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.DataAnnotations.Display(Order = 4)]
        public bool ActivateLegacyMode
        {
            get { return mActivateLegacyMode; }
            set { Set(ref mActivateLegacyMode, value, "ActivateLegacyMode"); }
        }

        /// <summary>
        /// Port name
        /// </summary>
        [System.ComponentModel.Category("General")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("Connector")]
        [System.ComponentModel.DataAnnotations.Display(Order = 2)]
        public string PhysicalPortNumber { get; set; }

        public int PhysicalPortNumberAsInt { get; set; }

        /// <summary>
        /// Bracketed connector label, e.g. "[3]".
        /// </summary>
        public string PhysicalPortNumberForLayout => $"[{PhysicalPortNumber}]";

        [Common.DirtyCfg]
        [System.ComponentModel.Category("General")]
        [System.ComponentModel.DisplayName("Channel Mode")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DataAnnotations.Display(Order = 3)]
        public Util.MyChannelModeCollection ChannelMode
        {
            get => mChannelMode;
            set => Set(ref mChannelMode, value, "ChannelMode");
        }

        #endregion //Public Attributes

        #region ProperyGrid

        /// <summary>
        /// Legacy mode shows only when SupportLegacyMode is set. The four VLAN properties show only
        /// when the port sits in a Switch, so an unlinked port with a null segment hides them. Any
        /// other property name is visible.
        /// </summary>
        public bool GetPropertyVisibility(string propertyName)
        {
            if (propertyName == "ActivateLegacyMode")
                return SupportLegacyMode;
            if (propertyName == "Untag" ||
                 propertyName == "Membership" || propertyName == "ForceTagging" || propertyName == "Default")
                return LinkedToSegment is Switch;
            return true;
        }

        /// <summary>
        /// Legacy mode can be edited only when the selected channel mode runs at 10 Gbps; it
        /// throws if ChannelMode.ItemSelected is null.
        /// </summary>
        public bool GetPropertyIsEnabled(string propertyName)
        {
            if (propertyName == "ActivateLegacyMode")
            {
                return ChannelMode.ItemSelected.Speed == global::Vector.HardwareConfigurator.Model.AbstractDataModel.SpeedType.Maximum;
            }

            return true;
        }

        #endregion //ProperyGrid

        private void ChannelModeChanged(object caller, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Raising this notification makes the grid query GetPropertyIsEnabled again, whose
            // answer depends on the selected channel speed.
            RaisePropertyChanged("ActivateLegacyMode");
        }

        /// <summary>
        /// The loop stops one short of the end, so the last port, or a port not in the list, yields
        /// null. With ports [A,B,C], A gives B and C gives null. LinkedToSegment must be non-null.
        /// </summary>
        public override ISelectableModel GetNext()
        {
            for (int i = 0; i < LinkedToSegment.PhysicalPorts.Count - 1; i++)
            {
                if (LinkedToSegment.PhysicalPorts.ElementAt(i) == this)
                    return LinkedToSegment.PhysicalPorts.ElementAt(i + 1);
            }
            return null;
        }

        /// <summary>
        /// Mirrors GetNext: true exactly when GetNext would return a port.
        /// </summary>
        public override bool HasNext()
        {
            for (int i = 0; i < LinkedToSegment.PhysicalPorts.Count - 1; i++)
            {
                if (LinkedToSegment.PhysicalPorts.ElementAt(i) == this)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Walks down to index 1, so the first port gets null. With [A,B,C], C gives B and A gives
        /// null.
        /// </summary>
        public override ISelectableModel GetPrevious()
        {
            for (int i = LinkedToSegment.PhysicalPorts.Count - 1; i > 0; i--)
            {
                if (LinkedToSegment.PhysicalPorts.ElementAt(i) == this)
                    return LinkedToSegment.PhysicalPorts.ElementAt(i - 1);
            }
            return null;
        }

        public override bool HasPrevious()
        {
            for (int i = LinkedToSegment.PhysicalPorts.Count - 1; i > 0; i--)
            {
                if (LinkedToSegment.PhysicalPorts.ElementAt(i) == this)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The sibling of a physical port is the segment's first virtual port, matching Segment's
        /// navigation order of physical ports before virtual ones.
        /// </summary>
        public override ISelectableModel GetBrother()
        {
            if (LinkedToSegment.VirtualPorts.Count > 0)
            {
                return LinkedToSegment.VirtualPorts.ElementAt(0);
            }
            return null;
        }

        public override bool HasBrother()
        {
            return LinkedToSegment.VirtualPorts.Count > 0;
        }
    }
}
