/*
 * Switch models a network switch as a Segment with two settings of its own: a frame-forwarding
 * mode and a flag for forwarding gPTP frames, both stored through the inherited Set. The
 * constructor sets the port limits and marks the segment type. The copy constructor and Clone add
 * the switch fields to whatever the base copies. The two property-state methods let the UI hide or
 * disable settings until a network is set, and tie the power-state settings to relay support.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.AllUserControl;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Event;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.Networkinterfaces.ConfigData;
using ConfigSwitch = Vector.Networkinterfaces.ConfigData.Switch;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Model
{
    /// <summary>
    /// Represents a switch in a network
    /// </summary>
    [Serializable]
    public class Switch : Segment, IDynamicPropertyStateProvider
    {
        #region Properties
        
        /// <summary>
        /// Each switch keeps its own mode.
        /// </summary>
        private FrameForwardType mSwitchMode;

        /// <summary>
        /// How the switch forwards L1 frames.
        /// </summary>
        [DirtyCfg]
        public FrameForwardType SwitchMode
        {
            get { return mSwitchMode; }
            set { Set(ref mSwitchMode, value); }
        }
        
        /// <summary>
        /// How the switch forwards L1 frames.
        /// </summary>
        [Browsable(false)]
        public FrameForwardType SwitchFrameForwardType { get; set; }
        
        /// <summary>
        /// Whether gPTP frames shall be forwarded.
        /// </summary>
        [Category("General")]
        [ReadOnly(false)]
        [DisplayName("Forward gPTP frames")]
        [Display(Order = 5)]
        [DirtyCfg]
        public bool ForwardGPTP
        {
            get { return mForwardGPTP; }
            set { Set(ref mForwardGPTP, value); }
        }
        
        private bool mForwardGPTP;
        #endregion

        #region CTor/initialization

        /// <summary>
        /// The default constructor
        /// </summary>
        public Switch(string identity, int maxPP = 1024, int maxVP = 1024) : base(identity)
        {
            MaxPort = 1024;
            // The physical and virtual port limits come from the arguments, and each defaults to
            // 1024.
            MaxPPort = maxPP;
            MaxVPort = maxVP;
            SgtType = kSwitch;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public Switch(Switch src) : base(src)
        {
            // Backing fields are assigned directly, so the copy bypasses Set.
            mSwitchMode = src.mSwitchMode;
            mForwardGPTP = src.mForwardGPTP;
            SwitchFrameForwardType = src.SwitchFrameForwardType;
        }
        #endregion

        public override void LinkToNetwork(Network network)
        {
            base.LinkToNetwork(network);
        }

        public override Segment Clone()
        {
            // Callers that hold only a Segment still get a Switch back, with its switch fields.
            return new Switch(this);
        }
        
        public bool GetPropertyVisibility(string propertyName)
        {
            // SwitchMode is hidden entirely while no Network is set.
            if (propertyName.Equals("SwitchMode") && Network == null)
            {
                return false;
            }

            // PowerOnState and PowerOffState show only when CapableOfRelays() is true. Any other
            // name, such as "Name", returns true without calling it.
            return !(propertyName.Equals("PowerOnState") || propertyName.Equals("PowerOffState")) || CapableOfRelays();
        }
        
        public bool GetPropertyIsEnabled(string propertyName)
        {
            // ForwardGPTP stays visible but is greyed out while no Network is set.
            if (propertyName.Equals("ForwardGPTP") && Network == null)
            {
                return false;
            }

            // Enabling uses CanUseRelay, not CapableOfRelays, so a visible power state can still
            // be disabled.
            return !(propertyName.Equals("PowerOnState") || propertyName.Equals("PowerOffState")) || CanUseRelay();
        }
    }
}
