/*
 * Holds what every port shares: an editable name kept unique across the network, the link to its
 * owning segment, and VLAN settings (a membership list, a default VLAN, forced tagging and an
 * untag flag). Linking to a segment subscribes the port to that network's VLAN list, so VLANs
 * removed there drop out of Membership. Moving to another network clears all VLAN settings.
 * Membership edits notify the segment and mark the configuration dirty. Default and ForceTagging
 * exclude each other. The navigation methods make a port a childless leaf whose parent is its
 * segment, and subclasses supply the sibling moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Media;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Model
{
    [Serializable]
    public abstract class Port : DirtyCfgObservableObject, ISelectableModel, IEditableName
    {
        /// <summary>
        /// Shared blank placeholder offered as the "none" choice in selection lists. Assigning it
        /// to Default or ForceTagging stores null instead.
        /// </summary>
        private static readonly VLan UnselectedVLan = new VLan(" ");

        private string mName;

        private Segment mLinkedToSegment;

        private bool mIsMembershipSelected = false;

        private VLan mForceTagging;
        private VLan mDefault;
        private bool mUntag;
        private bool mSupportTwinkle;

        /// <summary>
        /// Per-instance list holding only the placeholder, for binding a "none" entry beside the
        /// network's VLANs.
        /// </summary>
        public ObservableCollection<Vector.HardwareConfigurator.ConfigurationInterface.Item.Util.VLan> UnselectedVLanCollection { get; } = new ObservableCollection<VLan>() { UnselectedVLan };
        protected string Pattern = "[^0-9a-zA-Z_]";
        /// <summary>
        /// Categories always shown in the grid. GetFilterProperty copies this list before adding to
        /// it, so the shared static list stays unchanged.
        /// </summary>
        protected static List<string> FilterProperty = new List<string>() { "General" };
        /// <summary>
        /// Read from the base constructor, so overrides run before the derived constructor body and
        /// see derived fields still unset.
        /// </summary>
        protected abstract string mDefaultName { get; }

        public bool IsEditable
        {
            get { return IsLinkedToSegment; }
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
                // Null or empty input is ignored and the old name is kept.
                if (string.IsNullOrEmpty(value))
                    return;
                // While linked, the name is made unique against every other port in every segment
                // of the network, with "_" as separator. This path expects the segment's Network
                // to be set.
                if (IsLinkedToSegment)
                {
                    value = StringExtensions.UniqueName(value, LinkedToSegment.Network.Segments.SelectMany(segment => segment.Ports).Where(p => p != this).Select(p => p.Name), "_");
                }
                Set(ref mName, value, "Name");
            }
        }

        #region Association

        [Common.DirtyCfg]
        public Segment LinkedToSegment
        {
            get { return mLinkedToSegment; }
            set
            {
                // The early return keeps a repeat assignment of the same segment from
                // resubscribing or renaming.
                if (mLinkedToSegment == value)
                    return;
                // Captured before the switch so a network change can be detected at the end.
                Network oldNetwork = LinkedToSegment?.Network;
                if (IsLinkedToSegment)
                {
                    // The handler moves from the old network's VLAN list to the new one, so only
                    // the current network can prune Membership.
                    this.LinkedToSegment.Network.VLans.CollectionChanged -= OnSourceVLanCollectionChanged;
                }

                if (value != null)
                {
                    value.Network.VLans.CollectionChanged += OnSourceVLanCollectionChanged;
                }

                Set(ref mLinkedToSegment, value, "LinkedToSegment");

                this.RaisePropertyChanged("IsLinkedToSegment");
                this.RaisePropertyChanged("IsEditable");
                // Re-assigning Name runs the uniqueness check again against the new network.
                // Unlinking restores the default name, e.g. "Port3".
                if (IsLinkedToSegment)
                {
                    Name = Name;
                }
                else
                {
                    Name = mDefaultName;
                }

                // VLAN objects belong to a network, so moving to a different network, including to
                // or from none, drops Default, ForceTagging, Untag and Membership. Moving between
                // segments of the same network keeps them.
                if (LinkedToSegment?.Network != oldNetwork)
                {
                    ResetNetworkProperties();
                }
            }
        }

        private void ResetNetworkProperties()
        {
            Default = null;
            ForceTagging = null;
            Untag = false;
            Membership.Clear();

        }
        #endregion //Association

        public bool SupportVLAN { get; set; }

        public bool IsLinkedToSegment
        {
            get
            {
                return this.LinkedToSegment != null;
            }
        }

        public bool IsMembershipSelected
        {
            get
            {
                return this.mIsMembershipSelected;
            }
            set
            {
                Set(ref mIsMembershipSelected, value, "IsMembershipSelected");
            }
        }

        private string mAllAssigned = "No VLAN assigned";
        public string AllAssigned
        {
            get
            {
                return mAllAssigned;
            }
            private set
            {
                Set(ref mAllAssigned, value, "AllAssigned");
            }
        }

        public string UID { get; set; }

        [Common.DirtyCfg]
        [System.ComponentModel.Category("VLAN")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.DisplayName("Force Tagging")]
        [System.ComponentModel.DataAnnotations.Display(Order = 2)]
        public VLan ForceTagging
        {
            get
            {
                return mForceTagging;
            }
            set
            {
                // The placeholder and null both clear the value. Setting a real VLAN also clears
                // Default, e.g. ForceTagging = V leaves Default null. That inner assignment takes
                // the null branch, so the two setters don't call each other endlessly.
                if (value == UnselectedVLan || value == null)
                {
                    Set(ref mForceTagging, null, "ForceTagging");
                }
                else
                {
                    Set(ref mForceTagging, value, "ForceTagging");
                    this.Default = null;
                }
            }
        }

        [System.ComponentModel.Category("VLAN")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.DisplayName("Membership")]
        [System.ComponentModel.DataAnnotations.Display(Order = 1)]
        public ObservableCollection<VLan> Membership { get; set; } = new System.Collections.ObjectModel.ObservableCollection<VLan>();

        [Common.DirtyCfg]
        [System.ComponentModel.Category("VLAN")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.DataAnnotations.Display(Order = 3)]
        public VLan Default
        {
            get
            {
                return mDefault;
            }
            set
            {
                // Mirror of ForceTagging: a real VLAN clears ForceTagging, so at most one of the
                // two is non-null.
                if (value == UnselectedVLan || value == null)
                {
                    Set(ref mDefault, null, "Default");
                }
                else
                {
                    Set(ref mDefault, value, "Default");
                    ForceTagging = null;
                }
            }
        }

        [Common.DirtyCfg]
        [System.ComponentModel.Category("VLAN")]
        [System.ComponentModel.ReadOnly(false)]
        [System.ComponentModel.DataAnnotations.Display(Order = 4)]
        public bool Untag
        {
            get
            {
                return mUntag;
            }
            set
            {
                Set(ref mUntag, value, "Untag");
            }
        }

        public bool SupportTwinkle
        {
            get
            {
                return mSupportTwinkle;
            }
            set
            {
                Set(ref mSupportTwinkle, value, "SupportTwinkle");
            }
        }

        /// <summary>
        /// Creates a port with a default name not associated to any segment
        /// </summary>
        public Port(bool supportVLan)
        {
            // Set through the field rather than Name, because there is no segment yet to check
            // uniqueness against.
            mName = mDefaultName;
            // The field is already null, so the setter returns at once and no subscription or
            // reset happens.
            this.LinkedToSegment = null;
            SupportVLAN = supportVLan;
            Membership.CollectionChanged += OnMembershipCollectionChanged;
        }

        /// <summary>
        /// Copy constructor: takes the name, UID, segment, flags, Default, ForceTagging and Untag
        /// from src, while Membership starts empty.
        /// </summary>
        public Port(Port src)
        {
            mName = src.Name;
            UID = src.UID;
            // Because linking happens before the Membership subscription, the Clear in
            // ResetNetworkProperties raises no membership handling here. Default and ForceTagging
            // are copied after the reset, so they survive it.
            this.LinkedToSegment = src.LinkedToSegment;
            SupportVLAN = src.SupportVLAN;
            SupportTwinkle = src.SupportTwinkle;
            Membership.CollectionChanged += OnMembershipCollectionChanged;
            Default = src.Default;
            ForceTagging = src.ForceTagging;
            Untag = src.Untag;
        }

        /// <summary>
        /// Only removals are mirrored: each VLan removed from the network's list is also taken out
        /// of this port's Membership.
        /// </summary>
        private void OnSourceVLanCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //The vlan will be deleted if it's removed from the source vlan list
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (VLan VLan in e.OldItems)
                {
                    if (Membership.Contains(VLan))
                        Membership.Remove(VLan);
                }
            }
        }

        /// <summary>
        /// Each membership change makes the owning segment recompute HasPortWithVLAN, and it fires
        /// the global dirty-configuration event even for unlinked ports.
        /// </summary>
        private void OnMembershipCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (LinkedToSegment != null)
            {
                LinkedToSegment.NotifyPortVLANChanges();
            }

            Singleton<ConfigurationInterface.Utils.Event.InternEventManager>.Instance.FireDirtyCfg();
        }

        #region ProperyGrid

        /// <summary>
        /// Returns the filter for the propertygrid
        /// </summary>
        /// <returns></returns>
        public virtual List<string> GetFilterProperty()
        {
            // Adds the "VLAN" category only for a VLAN-capable port that is linked to a segment
            // other than a DirectLink, whose network defines at least one VLAN.
            List<string> filterList = new List<string>(FilterProperty);
            if (SupportVLAN && IsLinkedToSegment && (!(this.LinkedToSegment is DirectLink)) && LinkedToSegment.Network != null && LinkedToSegment.Network.VLans.Count > 0)
                filterList.Add("VLAN");

            return filterList;
        }

        #endregion //ProperyGrid

        #region ISelectableModel

        /// <summary>
        /// Ports are leaves: they have no children and their parent is the owning segment.
        /// Subclasses override the sibling and next/previous methods.
        /// </summary>
        public ISelectableModel GetChild()
        {
            return null;
        }

        public virtual ISelectableModel GetLastChild()
        {
            return null;
        }

        public ISelectableModel GetParent()
        {
            return LinkedToSegment;
        }

        public virtual ISelectableModel GetBrother()
        {
            return null;
        }

        public virtual ISelectableModel GetSister()
        {
            return null;
        }

        public virtual ISelectableModel GetNext()
        {
            return null;
        }

        public virtual ISelectableModel GetPrevious()
        {
            return null;
        }

        public virtual bool HasNext()
        {
            return false;
        }

        public virtual bool HasPrevious()
        {
            return false;
        }

        public virtual bool PreviousNext()
        {
            return false;
        }

        public bool HasChild()
        {
            return false;
        }

        public bool HasParent()
        {
            return true;
        }

        public virtual bool HasBrother()
        {
            return false;
        }

        public virtual bool HasSister()
        {
            return false;
        }
        #endregion //ISelectableModel
    }
}
