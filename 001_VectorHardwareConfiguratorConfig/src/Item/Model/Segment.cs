/*
 * Models a network segment that owns lists of virtual and physical ports under a total limit and a
 * limit for each kind, along with its name and passive bypass relay states. AddPort checks
 * capacity, detaches the port from any previous segment, links it here and appends it. RemovePort
 * drops the port and refreshes the VLAN flag and the relay-state notifications. Names are kept
 * unique among the segments of the network, so LinkToNetwork applies the name again once the
 * network is set. Relay eligibility depends on the hardware variant and on holding two adjacent
 * physical ports. The navigation methods place the segment under its network, with physical ports
 * listed before virtual ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ActiproSoftware.Windows.Media;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.Model.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.Item;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Model
{
    [Serializable]
    public partial class Segment : DirtyCfgObservableObject, ISelectableModel, IEditableName
    {
        #region Variables
        private RelayPowerMode _powerOnState;
        private RelayPowerMode _powerOffState;
        private string mName;

        /// <summary>
        /// Capacity limits can be set only here and in subclasses. The name-only constructor leaves
        /// them at 0, in which case every CanAdd check returns false.
        /// </summary>
        public int MaxPort { get; protected set; }
        public int MaxPPort { get; protected set; }
        public int MaxVPort { get; protected set; }
        protected string Pattern = "[^0-9a-zA-Z_]";

        #endregion //Variables

        /// <summary>
        /// Passive Bypass-Relays Powered state of the segment
        /// </summary>
        [Common.DirtyCfg]
        [System.ComponentModel.Category("Passive Bypass Relay State")]
        [System.ComponentModel.DisplayName("Device powered")]
        [System.ComponentModel.DataAnnotations.Display(Order = 3)]
        public RelayPowerMode PowerOnState
        {
            get { return _powerOnState; }
            set
            {
                Set(ref _powerOnState, value, "PowerOnState");
                // Also raises a change notification for Transparency so bindings on it refresh.
                RaisePropertyChanged("Transparency");
            }
        }

        /// <summary>
        /// Passive Bypass-Relays Unpowered state of the segment
        /// </summary>
        [Common.DirtyCfg]
        [System.ComponentModel.Category("Passive Bypass Relay State")]
        [System.ComponentModel.DisplayName("Device unpowered")]
        [System.ComponentModel.DataAnnotations.Display(Order = 4)]
        public RelayPowerMode PowerOffState
        {
            get { return _powerOffState; }
            set
            {
                Set(ref _powerOffState, value, "PowerOffState");
            }
        }

        private Network mNetwork;
        #region Association
        public Network Network
        {
            get
            {
                return mNetwork;
            }
            set
            {
                Set(ref mNetwork, value, "Network");
            }
        }
        #endregion //Association

        #region AgregationBehaviour
        private ObservableCollection<VirtualPort> mVirtualsPorts = new ObservableCollection<VirtualPort>();
        public ObservableCollection<VirtualPort> VirtualPorts
        {
            get { return mVirtualsPorts; }
        }

        private ObservableCollection<PhysicalPort> mPhysicalPorts = new ObservableCollection<PhysicalPort>();
        public ObservableCollection<PhysicalPort> PhysicalPorts
        {
            get { return mPhysicalPorts; }
        }

        /// <summary>
        /// Virtual ports first, then physical ones. The sequence is built on each read, so it
        /// reflects the current contents.
        /// </summary>
        public IEnumerable<Port> Ports
        {
            get { return VirtualPorts.Cast<Port>().Concat(PhysicalPorts); }

        }

        public PhysicalPort FindPhysicalPort(string portNumber)
        {
            // Matches the connector label string, not the integer, and returns null if no port
            // matches.
            return PhysicalPorts.FirstOrDefault(a => a.PhysicalPortNumber == portNumber);
        }
        #endregion //AgregationBehaviour

        private bool mHasPortWithVLAN;
        public bool HasPortWithVLAN
        {
            get
            {
                return mHasPortWithVLAN;
            }
            set
            {
                Set(ref mHasPortWithVLAN, value, "HasPortWithVLAN");
            }
        }

        #region Constructor
        /// <summary>
        /// Initialize a new instance of the Segment class given its name
        /// </summary>
        public Segment(string identity)
        {
            // Network is still null here, so the name is stored without a uniqueness check;
            // LinkToNetwork runs that check later.
            this.Name = identity;
        }

        /// <summary>
        /// Copies the limits, type and relay states, but no ports and no network. mName is set
        /// directly, bypassing the Name setter.
        /// </summary>
        public Segment(Segment src)
        {
            this.mName = src.Name;
            MaxPort = src.MaxPort;
            MaxPPort = src.MaxPPort;
            MaxVPort = src.MaxVPort;
            SgtType = src.SgtType;
            PowerOffState = src.PowerOffState;
            PowerOnState = src.PowerOnState;
        }

        public virtual Segment Clone()
        {
            return new Segment(this);
        }
        #endregion Constructor

        #region Behaviour
        /// <summary>
        /// Dispatches on the runtime type; a port of neither kind is ignored.
        /// </summary>
        public virtual void RemovePort(Port aPort)
        {
            if (aPort is PhysicalPort)
                RemovePort(aPort as PhysicalPort);
            else if (aPort is VirtualPort)
                RemovePort(aPort as VirtualPort);
        }

        public virtual void RemovePort(VirtualPort aPort)
        {
            // Leaves the port's LinkedToSegment unchanged. AddPort on another segment calls this
            // and then reassigns the link.
            mVirtualsPorts.Remove(aPort);
            NotifyPortVLANChanges();
            PortsChanged();
        }

        public virtual void RemovePort(PhysicalPort port)
        {
            mPhysicalPorts.Remove(port);
            NotifyPortVLANChanges();
            PortsChanged();
        }

        /// <summary>
        /// Capacity is checked before detaching, so a full target leaves the port in its old
        /// segment. The segment link is set before the port joins the list, so the Name setter's
        /// uniqueness pass runs against this segment's network.
        /// </summary>
        public virtual bool AddPort(VirtualPort vPort)
        {
            if (CanAddVPort())
            {
                if (vPort.IsLinkedToSegment)
                {
                    vPort.LinkedToSegment.RemovePort(vPort);
                }
                vPort.LinkedToSegment = this;
                VirtualPorts.Add(vPort);
                PortsChanged();
                return true;
            }
            return false;
        }

        public virtual bool AddPort(PhysicalPort pPort)
        {
            // Same order of steps as the virtual overload.
            if (!CanAddPPort())
                return false;
            if (pPort.IsLinkedToSegment)
            {
                pPort.LinkedToSegment.RemovePort(pPort);
            }
            pPort.LinkedToSegment = this;
            PhysicalPorts.Add(pPort);
            PortsChanged();
            return true;
        }

        /// <summary>
        /// Check whether another port can be added to the segment
        /// </summary>
        internal virtual bool CanAddPort()
        {
            // Total limit across both kinds. For example, MaxPort 4 with 2 physical and 1 virtual
            // port gives 3 < 4, which is true.
            return PhysicalPorts.Count() + VirtualPorts.Count() < MaxPort;
        }

        /// <summary>
        /// Check the validity of the port addition
        /// </summary>
        internal virtual bool CanAddPPort()
        {
            // Both limits must hold. Continuing the example, MaxPPort 2 with 2 physical ports
            // gives 2 < 2, which is false, so no physical port fits even though a total slot is
            // free.
            return CanAddPort() && PhysicalPorts.Count() < MaxPPort;
        }

        /// <summary>
        /// Check the validity of the port addition
        /// </summary>
        internal virtual bool CanAddVPort()
        {
            return CanAddPort() && VirtualPorts.Count() < MaxVPort;
        }

        /// <summary>
        /// return true if the port has been found and used
        /// </summary>
        internal bool UsePort(Port port)
        {
            // Dispatches to the typed overload. A port that is not physical is cast to
            // VirtualPort, which yields null for any other type.
            PhysicalPort pp;
            if ((pp = port as PhysicalPort) != null)
                return UsePort(pp);
            return UsePort(port as VirtualPort);
        }

        #region Relay Methods

        /// <summary>
        /// Returns a value indicating whether the current hardware configuration
        /// is capable of relay support.
        /// </summary>
        protected bool CapableOfRelays()
        {
            // Reads the current variant from the shared hardware service, so the answer follows
            // the hardware selection.
            return HardwareService.GetInstance.HardwareVariant.CanUseRelays;
        }

        /// <summary>
        /// Returns a value indicating whether the segment can use bypass-relay (two successive ports, the first one odd and at most 11)
        /// </summary>
        /// <returns></returns>
        protected bool CanUseRelay()
        {
            if (PhysicalPorts.Count != 2)
            {
                return false;
            }

            if (!CapableOfRelays())
            {
                return false;
            }

            // Both ends come from sorting the two ports by number. Ports 3 and 4 give a minimum of
            // 3 (odd, at most 11) and a maximum of 4 = 3 + 1, so the result is true. Ports 4 and 5
            // fail on the even minimum, and ports 13 and 14 fail on the limit of 11.
            int minPortNumber = PhysicalPorts.OrderBy(p => p.PhysicalPortNumberAsInt).First().PhysicalPortNumberAsInt;
            int maxPortNumber = PhysicalPorts.OrderBy(p => p.PhysicalPortNumberAsInt).Last().PhysicalPortNumberAsInt;

            return minPortNumber <= 11 && minPortNumber % 2 == 1 && maxPortNumber == minPortNumber + 1;
        }
        #endregion Relay Methods


        public virtual void LinkToNetwork(Network network)
        {
            // Network must be set before AddSegment and before Name = Name, because the Name
            // setter enforces uniqueness only once Network is non-null.
            this.Network = network;
            this.Network.AddSegment(this);
            Name = Name;
        }

        private void PortsChanged()
        {
            // Raised after each port add or remove so the grid reads the relay-state properties
            // again, since relay use depends on the set of ports.
            RaisePropertyChanged("PowerOffState");
            RaisePropertyChanged("PowerOnState");
        }

        #endregion Behaviour

        #region ControlEdition

        /// <summary>
        /// Sets HasPortWithVLAN when any physical port has at least one VLAN membership, stopping
        /// at the first match. Virtual ports are not checked, and a segment with no physical ports
        /// gives false.
        /// </summary>
        public void NotifyPortVLANChanges()
        {
            foreach (Port port in this.PhysicalPorts)
            {
                if (port.Membership.Count > 0)
                {
                    HasPortWithVLAN = true;
                    return;
                }
            }
            HasPortWithVLAN = false;
        }
        #endregion //ControlEdition

        #region PropertyGrid
        private string mSgtType;

        /// <summary>
        /// Kind of segment
        /// </summary>
        [System.ComponentModel.Category("General")]
        [System.ComponentModel.ReadOnly(true)]
        [System.ComponentModel.DisplayName("Type")]
        [System.ComponentModel.DataAnnotations.Display(Order = 2)]
        public string SgtType
        {
            get
            {
                return this.mSgtType;
            }
            set
            {
                Set(ref mSgtType, value, "SgtType");
            }
        }

        /// <summary>
        /// Returns the filter for the propertygrid
        /// </summary>
        /// <returns></returns>
        public List<string> GetFilterProperty()
        {
            // The relay category appears only on relay-capable hardware. "Link Transparency"
            // appears only for a DirectLink whose type label equals kTAP.
            List<string> filterList = new List<string>() { "General" };
            if (CapableOfRelays())
                filterList.Add("Passive Bypass Relay State");
            DirectLink link = this as DirectLink;
            if (link != null)
            {
                if (link.SgtType == kTAP)
                    filterList.Add("Link Transparency");
            }
            return filterList;
        }
        #endregion //PropertyGrid

        #region ISelectableModel

        /// <summary>
        /// The first child prefers physical ports and the last child prefers virtual ones, matching
        /// a walk over the physical ports followed by the virtual ports.
        /// </summary>
        public ISelectableModel GetChild()
        {
            if (PhysicalPorts.Count > 0)
                return PhysicalPorts.ElementAt(0);
            if (VirtualPorts.Count > 0)
                return VirtualPorts.ElementAt(0);
            return null;
        }

        public ISelectableModel GetLastChild()
        {
            if (VirtualPorts.Count > 0)
                return VirtualPorts.ElementAt(VirtualPorts.Count - 1);
            if (PhysicalPorts.Count > 0)
                return PhysicalPorts.ElementAt(PhysicalPorts.Count - 1);
            return null;
        }

        public ISelectableModel GetParent()
        {
            return Network;
        }

        public ISelectableModel GetBrother()
        {
            return null;
        }

        public ISelectableModel GetSister()
        {
            return null;
        }

        public ISelectableModel GetNext()
        {
            // Same scan as the port navigation: the last segment, or one not in Network.Segments,
            // gets null. Network must be non-null.
            for (int i = 0; i < Network.Segments.Count - 1; i++)
            {
                if (Network.Segments.ElementAt(i) == this)
                    return Network.Segments.ElementAt(i + 1);
            }
            return null;
        }

        public ISelectableModel GetPrevious()
        {
            for (int i = Network.Segments.Count - 1; i > 0; i--)
            {
                if (Network.Segments.ElementAt(i) == this)
                    return Network.Segments.ElementAt(i - 1);
            }
            return null;
        }

        /// <summary>
        /// True exactly when GetNext would return a segment; HasPrevious mirrors GetPrevious in the
        /// same way.
        /// </summary>
        public bool HasNext()
        {
            for (int i = 0; i < Network.Segments.Count - 1; i++)
            {
                if (Network.Segments.ElementAt(i) == this)
                    return true;
            }
            return false;
        }

        public bool HasPrevious()
        {
            for (int i = Network.Segments.Count - 1; i > 0; i--)
            {
                if (Network.Segments.ElementAt(i) == this)
                    return true;
            }
            return false;
        }

        public bool HasChild()
        {
            return PhysicalPorts.Count > 0 || VirtualPorts.Count > 0;
        }

        public bool HasParent()
        {
            return true;
        }

        public bool HasBrother()
        {
            return false;
        }

        public bool HasSister()
        {
            return false;
        }
        #endregion //ISelectableModel

        #region Comment
        /// <summary>
        /// Segment type labels for SgtType; GetFilterProperty compares SgtType against kTAP.
        /// </summary>
        public static readonly string kDirectLink = "DirectLink";
        public static readonly string kTAP = "TAP";
        public static readonly string kLink = "Link";
        public static readonly string kTAPorDC = "TAP or Direct Connection";
        public static readonly string kDirectConnection = "Direct Connection";
        public static readonly string kSwitch = "Switch";
        #endregion //Comment

        public bool IsEditable
        {
            // A segment is editable only while it belongs to a network.
            get { return Network != null; }
        }

        [Common.DirtyCfg]
        [System.ComponentModel.Category("General")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.DisplayName("Name")]
        [System.ComponentModel.DataAnnotations.Display(Order = 1)]
        public string Name
        {
            get
            {
                return this.mName;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;
                // Uniqueness is checked only against the other segments of the same network, with
                // "_" as separator.
                if (Network != null)
                {
                    value = StringExtensions.UniqueName(value, Network.Segments.Where(s => s != this).Select(s => s.Name), "_");
                }
                Set(ref mName, value, "Name");
            }
        }
    }
}
