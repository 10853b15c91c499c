/*
 * Models one network: its segments, its VLAN list and the VLAN currently selected for membership
 * editing. The name is made unique against the other networks of the owning layout. Whenever every
 * VLAN is valid after a VLAN edit, a fresh VLan is appended so a blank entry is there to fill in,
 * and duplicate names or identifiers are reset. The selected VLAN drives each port's
 * IsMembershipSelected flag and the checkable menu items that add or remove physical switch ports
 * from it. Adding or removing segments or VLANs fires the dirty-configuration event.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using System.ComponentModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using Vector.HardwareConfigurator.Model.SerializerXML;

using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Event;
using System.ComponentModel.DataAnnotations;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Model
{
    [Serializable()]
    public class Network : DirtyCfgObservableObject, ISelectableModel, IEditableName
    {
        #region Fields
        /// <summary>
        /// Name used when the constructor is given no identity.
        /// </summary>
        private const string DEFAULT_NETWORK_NAME = "Ethernet1";

        private string mName;
        /// <summary>
        /// Base list of filter categories; GetFilterProperty copies it, so this shared static list
        /// is never changed.
        /// </summary>
        [NonSerialized]
        private static List<string> FilterProperty = new List<string> { "General" };
        private VLan mSelectedVLan;
        private bool mCanAddVLAN = true;
        private ObservableCollection<Segment> mSegments = new ObservableCollection<Segment>();
        /// <summary>
        /// Kept so CleanupAssignVlanMenuItems can detach the handlers of the last items handed out.
        /// </summary>
        private ObservableCollection<MenuItem> mAssignVlanMenuItems = new ObservableCollection<MenuItem>();
        /// <summary>
        /// Read by the Name setter to find sibling networks, so it must be set before Name is
        /// assigned.
        /// </summary>
        [NonSerialized]
        private readonly Layout mLayout;
        #endregion

        #region Public Properties

        public bool CanAddVLAN
        {
            get
            {
                return mCanAddVLAN;
            }
            set
            {
                // After storing the flag, shows or hides every placeholder VLAN to match it.
                Set(ref mCanAddVLAN, value);
                foreach (VLan vLan in VLans)
                {
                    if (vLan.IsPlaceHolder())
                    {
                        vLan.IsVisible = CanAddVLAN;
                    }
                }
            }
        }

        public ObservableCollection<VLan> VLansValid
        {
            get
            {
                // Builds a new collection on each read; adding to or removing from it does not
                // change VLans.
                return new ObservableCollection<VLan>(VLans.Where(vlan => vlan.IsValid));
            }
        }

        [Category("VLAN")]
        [ReadOnly(false)]
        [Display(Order = 1)]
        public ObservableCollection<VLan> VLans { get; private set; }

        /// <summary>
        /// Name property of the network
        /// </summary>
        [DirtyCfg]
        [Category("General")]
        [ReadOnly(false)]
        [DisplayName("Name")]
        [Display(Order = 1)]
        public string Name
        {
            get
            {
                return mName;
            }
            set
            {
                // Null or empty input is ignored and the current name is kept.
                if (String.IsNullOrEmpty(value))
                    return;

                // The name is passed through UniqueName together with the names of the other
                // networks in the layout; this network is left out so that keeping its own name
                // does not count as a clash.
                Set(ref mName, value.UniqueName(mLayout.Networks.Where(n => n != this).Select(n => n.Name), ""
                    ));
            }
        }

        public bool IsEditable
        {
            get { return true; }
        }

        /// <summary>
        /// This attribute is the currently selecte vlan mplemebnership for the network.
        /// </summary>
        public VLan SelectedVLan
        {
            get
            {
                return mSelectedVLan;
            }
            set
            {
                Set(ref mSelectedVLan, value);
                // Refreshes the flag on every port of every segment to match whether its
                // Membership holds the newly selected VLAN.
                foreach (Port port in Segments.SelectMany(s => s.Ports))
                {
                    port.IsMembershipSelected = port.Membership.Contains(mSelectedVLan);
                }
            }
        }

        public ObservableCollection<Segment> Segments
        {
            get
            {
                return mSegments;
            }
            set
            {
                Set(ref mSegments, value);
            }
        }

        public IEnumerable<Switch> Switchs
        {
            get
            {
                // Evaluated on each read, so it reflects the current Segments contents.
                return Segments.OfType<Switch>();
            }
        }

        public bool SupportVLAN
        {
            get; set;
        } = true; // let the constructor or serialization set this, this is default if the network is constructed other means

        public ObservableCollection<MenuItem> AssignVlanMenuItems
        {
            get
            {
                // Old items lose their handlers before new ones are built, so a stale item can no
                // longer change port memberships.
                CleanupAssignVlanMenuItems();

                // The previous items are not replaced here, which leaves mAssignVlanMenuItems
                // holding the already detached ones.
                if (SelectedVLan == null || !SelectedVLan.IsValid)
                {
                    return new ObservableCollection<MenuItem>();
                }

                // One checkable item per physical port of every switch; underscores are doubled
                // because WPF reads a single underscore in a header as an access key marker.
                // IsChecked is set before the handlers are attached, so the initial state does not
                // fire them.
                mAssignVlanMenuItems = new ObservableCollection<MenuItem>(Switchs.SelectMany(p => p.Ports).Where(p => p is PhysicalPort).Select(p =>
                                                                    new MenuItem()
                                                                    {
                                                                        IsCheckable = true,
                                                                        StaysOpenOnClick = true,
                                                                        Header = p.Name.Replace("_", "__"),
                                                                        Tag = p,
                                                                        IsChecked = p.Membership.Contains(SelectedVLan),
                                                                        HorizontalContentAlignment = HorizontalAlignment.Center,
                                                                        VerticalContentAlignment = VerticalAlignment.Center
                                                                    }));

                foreach (MenuItem item in mAssignVlanMenuItems)
                {
                    item.Checked += OnAssignVlansCheckedUnchecked;
                    item.Unchecked += OnAssignVlansCheckedUnchecked;
                }

                return mAssignVlanMenuItems;
            }
        }
        #endregion

        #region Constructor
        public Network(Layout layout, bool supportVlan, string identity = DEFAULT_NETWORK_NAME)
        {
            // Order matters: the layout must be set before Name, whose setter reads
            // mLayout.Networks, and Initialize creates the VLAN list before anything uses it.
            mLayout = layout;
            Name = identity;
            SupportVLAN = supportVlan;

            Initialize();
            Segments.CollectionChanged += this.OnCollectionChanged;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Notify the bus that something has changed.
        /// </summary>
        /// <param name="sender">The sender of the notification</param>
        /// <param name="e">The event content.</param>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the segment collection marks the configuration dirty.
            Singleton<InternEventManager>.Instance.FireDirtyCfg();
        }

        /// <summary>
        /// Initialize the network.
        /// </summary>
        private void Initialize()
        {
            VLans = new ObservableCollection<VLan>();
            // Subscribing before the first Add makes the initial VLan get its PropertyChanged
            // handler through OnVLanCollectionChanged.
            VLans.CollectionChanged += this.OnVLanCollectionChanged;
            VLans.Add(new VLan());
        }

        internal void Cleanup()
        {
            // Detaches the VLAN collection handler and the handlers of the current menu items.
            VLans.CollectionChanged -= this.OnVLanCollectionChanged;
            CleanupAssignVlanMenuItems();
        }

        public void RemoveSegment(Segment segment)
        {
            Segments.Remove(segment);
        }

        public void AddSegment(Segment segment)
        {
            Segments.Add(segment);
        }

        private void CleanupAssignVlanMenuItems()
        {
            foreach (MenuItem item in mAssignVlanMenuItems)
            {
                item.Checked -= OnAssignVlansCheckedUnchecked;
                item.Unchecked -= OnAssignVlansCheckedUnchecked;
            }
        }

        private void OnAssignVlansCheckedUnchecked(object sender, RoutedEventArgs e)
        {
            MenuItem item;
            if ((item = sender as MenuItem) != null)
            {
                Port port;
                if ((port = item.Tag as Port) != null)
                {
                    // Unchecking removes the selected VLAN from the port; checking adds it only
                    // when absent, so a port never lists the same VLAN twice through this handler.
                    if (!item.IsChecked)
                    {
                        port.Membership.Remove(SelectedVLan);
                        port.IsMembershipSelected = false;
                    }
                    else if (!port.Membership.Contains(SelectedVLan))
                    {
                        port.Membership.Add(SelectedVLan);
                        port.IsMembershipSelected = true;
                    }
                }
            }
        }

        private void OnVLanCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Remove and Add are handled: removed VLANs lose the edit handler, added ones
            // gain it, and both fire the dirty-configuration event.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (VLan item in e.OldItems)
                {
                    item.PropertyChanged -= CheckPropertyChanged;
                }
                Singleton<InternEventManager>.Instance.FireDirtyCfg();
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (VLan vlan in e.NewItems)
                {
                    vlan.PropertyChanged += CheckPropertyChanged;
                }
                Singleton<InternEventManager>.Instance.FireDirtyCfg();
            }
        }

        /// <summary>
        /// Callback used to tag a vlan.
        /// </summary>
        /// <param name="sender">The source.</param>
        /// <param name="e">Contains the event data.</param>
        public void CheckPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            VLan localVLan;
            if ((localVLan = sender as VLan) != null)
            {
                if (e.PropertyName == "EditName")
                {
                    // An emptied name is reset instead of kept.
                    if (localVLan.Name == "")
                    {
                        localVLan.ResetName();
                    }
                    else
                    {
                        // The count includes the edited VLAN itself, so more than one match means
                        // another VLAN already has the name: with names A and B, renaming the
                        // second to A resets it.
                        IEnumerable<VLan> vLan = VLans.Where(a => a.Name == localVLan.Name);
                        if (vLan.Count() > 1)
                        {
                            localVLan.ResetName();
                        }
                    }
                }

                else if (e.PropertyName == "EditIdentifier")
                {
                    // Same rule for identifiers: a second VLAN with an equal identifier resets the
                    // edited one.
                    IEnumerable<VLan> vLan = VLans.Where(a => a.Identifier == localVLan.Identifier);

                    if (vLan.Count() > 1)
                    {
                        localVLan.ResetIdentifier(); 
                    }
                }

                // Once no invalid VLAN remains, a fresh VLan is appended unless one with the same
                // name and identifier already exists; its Add then attaches this handler through
                // OnVLanCollectionChanged.
                if (!HasInvalidVLAN())
                {
                    VLan v = new VLan();
                    if (!ContainsSameVLanDefinition(v))
                    {
                        VLans.Add(v);
                    }
                }
            }
        }

        /// <summary>
        /// Get wether or not the network has an invalid vlan.
        /// </summary>
        /// <returns>True if it has an invalib vlan, false otherwise.</returns>
        private bool HasInvalidVLAN()
        {
            // True as soon as one VLAN is not valid; false for an empty list.
            foreach (VLan vlan in VLans)
            {
                if (!vlan.IsValid)
                {
                    return true;
                }
            }
            return false;
        }

        internal VLan GetVLanFromUID(string uid)
        {
            // Returns the first VLAN whose UID matches, or null.
            foreach (VLan vlan in VLans)
            {
                if (vlan.UID == uid)
                {
                    return vlan;
                }
            }
            return null;
        }

        /// <summary>
        /// Indicates whether the current network contains a particular VLAN. 
        /// </summary>
        /// <param name="vlan">Vlan to look for</param>
        /// <returns>True whether the network contains the VLAN, false otherwise.</returns>
        internal bool ContainsVLAN(VLan vlan)
        {
            // Matches by Identifier only, so a different VLan object with an equal identifier
            // counts as contained.
            foreach (VLan v in VLans)
            {
                if (v.Identifier == vlan.Identifier)
                {
                    return true;
                }
            }
            return false;
        }

        internal void RemoveVLAN(VLan v)
        {
            // Removes the VLAN only when both its name and identifier are set; otherwise nothing
            // happens.
            if (v.Name != null && v.Identifier != null)
            {
                VLans.Remove(v);
            }
        }

        /// <summary>
        /// Check whether the current network contains a vlan withthe same configuration.
        /// </summary>
        /// <param name="vlan">The VLAN</param>
        /// <returns>True whether the network contains a network with the same configuration.</returns>
        internal bool ContainsVLansWithSameAttribute(VLan vlan)
        {
            // True if any VLAN matches on name or on identifier, unlike
            // ContainsSameVLanDefinition, which needs both to match.
            return VLans.FirstOrDefault(a => ((a.Name == vlan.Name) ||
                                               (a.Identifier == vlan.Identifier))) != null;
        }

        /// <summary>
        /// This method returns true whether the indicated VLan has the same values.
        /// </summary>
        /// <param name="vlan">The VLAN</param>
        /// <returns>True whether the network contains a network with the same configuration.</returns>
        private bool ContainsSameVLanDefinition(VLan vlan)
        {
            // Both name and identifier must match; used to avoid appending a second fresh VLan.
            return VLans.Any(x => ((x.Name == vlan.Name))
                        && ((x.Identifier == vlan.Identifier)));
        }

        #endregion

        #region Filter

        public List<string> GetFilterProperty()
        {
            // Copies the base list and adds VLAN when supported: with SupportVLAN true the result
            // is General, VLAN.
            List<string> list = new List<string>(FilterProperty);
            if (SupportVLAN)
            {
                list.Add("VLAN");
            }
            return list;
        }
        #endregion

        #region Model Navigation
        public ISelectableModel GetChild()
        {
            // A network is a navigation root: its children are its segments, first and last are
            // read by position, and empty Segments gives null.
            return Segments.Count > 0 ? Segments.ElementAt(0) : null;
        }

        public ISelectableModel GetLastChild()
        {
            return Segments.Count > 0 ? Segments.ElementAt(Segments.Count - 1) : null;
        }

        public ISelectableModel GetParent()
        {
            // Parent, sibling and next/previous queries all return null or false, since a network
            // has none.
            return null;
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
            return null;
        }

        public ISelectableModel GetPrevious()
        {
            return null;
        }

        public bool HasNext()
        {
            return false;
        }

        public bool HasPrevious()
        {
            return false;
        }

        public bool HasChild()
        {
            // Matches GetChild: true exactly when GetChild returns a segment.
            return Segments.Count > 0;
        }

        public bool HasParent()
        {
            return false;
        }

        public bool HasBrother()
        {
            return false;
        }

        public bool HasSister()
        {
            return false;
        }
        #endregion
    }
}
