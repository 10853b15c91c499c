using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.ComponentModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Model = Vector.HardwareConfigurator.Model.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using AllUserControl = Vector.HardwareConfigurator.ConfigurationInterface.AllUserControl;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Model.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Model
{
    /// <summary>
    /// This class represents a direct link between two ports.
    /// </summary>
    [Serializable()]
    public class DirectLink : Segment, AllUserControl.IDynamicPropertyStateProvider
    {
        #region Members
        private DLType mType;
        private bool mTransparency;
        private LTMasterSlaveSelectionType mLTMasterSlave;

        #endregion

        #region Public Properties
        /// <summary>
        /// The type of the direct link , based on the count and types of ports it contains.
        /// </summary>
        public DLType Type
        {
            get { return mType; }
            set { Set(ref mType, value); }
        }

        /// <summary>
        /// Flag to set the "Link transparency" capability
        /// </summary>
        [DirtyCfg]
        [Category("Link Transparency")]
        [ReadOnly(false)]
        [DisplayName("Link Transparency")]
        [Display(Order = 6)]
        public bool Transparency
        {
            get { return mTransparency; }
            set { Set(ref mTransparency, value); }
        }

        /// <summary>
        /// Select the device supplying the clock signal to the system when transparency is ON 
        /// </summary>
        [DirtyCfg]
        [Category("Link Transparency")]
        [ReadOnly(false)]
        [DisplayName("Master/Slave")]
        [Display(Order = 7)]
        public LTMasterSlaveSelectionType LTMasterSlave
        {
            get { return mLTMasterSlave; }
            set { Set(ref mLTMasterSlave, value); }
        }

        /// <summary>
        /// Physical port actual holding Master Port Information 
        /// </summary>
        [Category("Link Transparency")]
        [ReadOnly(false)]
        [DisplayName("Master Port")]
        [Display(Order = 8)]
        public SelectableCollection<MasterPort> LTMasterPort
        {
            get { return mLTMasterPort; }
            set { Set(ref mLTMasterPort, value); }
        }
        private SelectableCollection<MasterPort> mLTMasterPort = new SelectableCollection<MasterPort>();
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor of the class
        /// </summary>
        public DirectLink(string identity)
            : base(identity)
        {
            // A direct link joins at most two ports, of which at most two may be physical and at
            // most one virtual, so the valid figures are physical-to-physical or
            // physical-to-virtual.
            MaxPort = 2;
            MaxPPort = 2;
            MaxVPort = 1;
            Type = DLType.k_to_;
            SgtType = DirectLink.kTAPorDC;

            // Subscribing to its own change notifications keeps transparency and the dependent
            // grid properties consistent whenever the segment type or transparency changes.
            PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="src">The object to copy</param>
        public DirectLink(DirectLink src):base(src)
        {
            // The copy starts as an empty link type; the type is only recomputed when ports are
            // added or removed through the overrides below.
            Type = DLType.k_to_;
            SgtType = DirectLink.kTAPorDC;

            // Each instance needs its own subscription, because the handler is not carried over
            // from the source object.
            PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Uses copy constructor to copy a direct link.
        /// </summary>
        /// <returns></returns>
        public override Segment Clone()
        {
            return new DirectLink(this);
        }
        #endregion

        #region mvvm callbacks
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Transparency only makes sense on a TAP, so any switch to another segment type forces
            // it off, which in turn raises the dependent notifications below.
            if (e.PropertyName.Equals("SgtType") && SgtType != kTAP)
            {
                Transparency = false;
            }
            // Master/slave and master port visibility and enabled state depend on Transparency, so
            // the grid is told to re-query them.
            if (e.PropertyName.Equals("Transparency"))
            {
                RaisePropertyChanged("LTMasterSlave");
                RaisePropertyChanged("LTMasterPort");
            }
            else if (e.PropertyName.Equals("LTMasterSlave"))
            {
                RaisePropertyChanged("LTMasterPort");
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This callback notifies the direct link that the port list has been modified.
        /// </summary>
        protected void UpdateFigure()
        {
            // A full link is physical-to-physical (a TAP) when both ports are physical; otherwise
            // it must be one physical and one virtual, which is a direct connection.
            if (!CanAddPort())
            {
                if (PhysicalPorts.Count == MaxPort)
                {
                    Type = DLType.kPPtoPP;
                    SgtType = DirectLink.kTAP;
                }
                else
                {
                    Type = DLType.kPPtoVP;
                    SgtType = DirectLink.kDirectConnection;
                }
            }
            else
            {
                // A partial link takes its type from whichever port is already present; a virtual
                // port takes precedence, and an empty link falls back to a plain link.
                if (VirtualPorts.Count > 0)
                {
                    Type = DLType.k_toVP;
                    SgtType = DirectLink.kDirectConnection;
                }
                else if (PhysicalPorts.Count > 0)
                {
                    Type = DLType.kPPto_;
                    SgtType = DirectLink.kDirectConnection;
                }
                else
                {
                    Type = DLType.k_to_;
                    SgtType = DirectLink.kLink;
                }
            }
        }

        //*****************add port ***********
        /// <summary>
        /// This function is used to add a virtual port to the direct link. 
        /// </summary>
        /// <param name="aPort">The port to add.</param>
        /// <returns></returns>
        public override bool AddPort(VirtualPort aPort)
        {
            bool fRes = base.AddPort(aPort);
            UpdateFigure();

            return fRes;
        }

        /// <summary>
        /// This function is used to add a physical port the the direct link.
        /// </summary>
        /// <param name="aPort">The port to add.</param>
        /// <returns></returns>
        public override bool AddPort(PhysicalPort aPort)
        {
            bool fRes = base.AddPort(aPort);
            // Every physical port becomes a selectable master-port candidate, added even when the
            // base add reports failure.
            LTMasterPort.AddItem(new MasterPort(aPort));        // Update Lt Master port 
            UpdateFigure();

            return fRes;
        }

        //**************** remove port ******************
        /// <summary>
        /// This function is used to remove a port from the direct link.
        /// </summary>
        /// <param name="aPort">The port to remove.</param>
        public override void RemovePort(Port aPort)
        {
            base.RemovePort(aPort);
            UpdateFigure();
        }

        /// <summary>
        /// This function is used to remove a physical port from the direct link.
        /// </summary>
        /// <param name="aPort">The </param>
        public override void RemovePort(PhysicalPort aPort)
        {
            base.RemovePort(aPort);
            // The candidate is matched by port name; First throws if no candidate with that name
            // exists, so the name must still match the one used when the port was added.
            LTMasterPort.RemoveItem(LTMasterPort.ItemSource.First(x => x.Name.Equals(aPort.Name)));
            UpdateFigure();
        }

        /// <summary>
        /// This function is used to remove a virtual port from the direct link.
        /// </summary>
        /// <param name="aPort"></param>
        public override void RemovePort(VirtualPort aPort)
        {
            base.RemovePort(aPort);
            UpdateFigure();
        }
        //**********************************************
        #endregion

        #region Property Visibility Provider
        /// <summary>
        /// Get the visibillity of each property.
        /// </summary>
        /// <param name="propertyName">The property name to proceed.</param>
        /// <returns>True if the property must be visible, false otherwise.</returns>
        public bool GetPropertyVisibility(string propertyName)
        {
            // Link transparency settings are shown only for a TAP link.
            if (propertyName.Equals("Transparency") ||
                propertyName.Equals("LTMasterSlave") ||
                propertyName.Equals("LTMasterPort"))
            {
                    return SgtType == kTAP;
            }
            else if (propertyName.Equals("PowerOnState") || propertyName.Equals("PowerOffState"))
            {
                return CapableOfRelays();
            }
            return true;
        }

        /// <summary>
        /// Get the enabled state of each property.
        /// </summary>
        /// <param name="propertyName">The property name to proceed.</param>
        /// <returns>True if the property must be enabled, false otherwise.</returns>
        public bool GetPropertyIsEnabled(string propertyName)
        {
            bool hasRelays = CanUseRelay();
            if (propertyName.Equals("Transparency"))
            {
                // With relays in use and a connected power-on state, every link transparency
                // setting is locked.
                if (hasRelays && PowerOnState == RelayPowerMode.Connected)
                {
                    return false;
                }
                return SgtType == kTAP;
            }
            else if (propertyName.Equals("LTMasterSlave") && (!Transparency ||
                (hasRelays && PowerOnState == RelayPowerMode.Connected)))
            {
                return false;
            }
            else if (propertyName.Equals("LTMasterPort") && (!Transparency || LTMasterSlave == LTMasterSlaveSelectionType.k_None ||
                (hasRelays && PowerOnState == RelayPowerMode.Connected)))
            {
                return false;
            }
            else if (propertyName.Equals("PowerOnState") || propertyName.Equals("PowerOffState"))
            {
                return hasRelays;
            }
            else
            {
                return true;
            }
        }
        #endregion
    }
}
