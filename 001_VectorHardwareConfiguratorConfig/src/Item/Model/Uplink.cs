using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.AllUserControl;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Event;
using Vector.Networkinterfaces.ConfigData;
using System.Collections.Generic;
using UplinkType = Vector.Networkinterfaces.ConfigData.Uplink.UplinkType;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Model
{
    public class Uplink : DirtyCfgObservableObject, ISelectableModel, IDynamicPropertyStateProvider, IEditableName
    {
        /// <summary>
        /// name of uplink resource in WidgetResources
        /// </summary>
        internal static readonly string kFullTemplate = "FullUplink";

        /// <summary>
        /// name of uplink resource in WidgetResources
        /// </summary>
        internal static readonly string kDisableTemplate = "DisableUplink";
        
        #region Properties
        
        private string mName;
       
        /// <summary>
        /// The name of the Uplink.
        /// Warning: It is used for internal references
        /// </summary>
        [DirtyCfg]
        [Category("General")]
        [ReadOnly(true)]
        [DisplayName("Name")]
        [Display(Order = 1)]     
        public string Name
        {
            get { return mName; }
            set
            {
                // The name is made unique against all other uplinks in the shared collection,
                // joined with "_", so a clash yields a modified name rather than a duplicate. The
                // collection must be set before Name is assigned.
                Set(ref mName, value.UniqueName(mAllUplinks.Where(u => u != this)
                    .Select(u => u.Name), "_"));
            }
        }

        /// <summary>
        /// True, if the uplink is an active uplink
        /// </summary>
        [DirtyCfg]
        [Category("General")]
        [DisplayName("Active")]
        [ReadOnly(false)]
        [Display(Order = 4)]
        public bool IsActive
        {
            get { return mIsActive; }
            set { Set(ref mIsActive, value); }
        }
        private bool mIsActive;

        
        [DirtyCfg]
        public bool IsEnabled
        {
            get { return mIsEnabled; }
            set { Set(ref mIsEnabled, value); }
        }
        
        /// <summary>
        /// The hardware sees the uplink as active only when it is both marked active and enabled.
        /// </summary>
        public bool GetIsActiveForHardware => (IsActive && IsEnabled);

        /// <summary>
        /// True, if the uplink has a filter
        /// </summary>
        public bool HasFilter
        {
            get { return mHasFilter; }
            set { Set(ref mHasFilter, value); }
        }

        /// <summary>
        /// True, if the uplink has a invalid filter
        /// </summary>
        public bool HasInvalidFilter
        {
            get { return mHasInvalidFilter; }
            set { Set(ref mHasInvalidFilter, value); }
        }

        /// <summary>
        /// Filters that have filter properties
        /// </summary>
        public ObservableCollection<Filter> FiltersWithProperty
        {
            // Builds a new collection on each read, so changes to the result do not reach Filters
            // and it raises no change events.
            get { return new ObservableCollection<Filter>(Filters.OfType<Filter>()); }
        }

        private bool mIsEnabled;
        private bool mHasFilter;
        private bool mHasInvalidFilter;

        /// <summary>
        /// Type of Uplink
        /// </summary>
        [Category("General")]
        [DisplayName("Type")]
        [ReadOnly(false)]
        [Display(Order = 2)]
        public SelectableEnum<UplinkType> Connections
        {
            get { return mConnections; }
            set { Set(ref mConnections, value); }
        }

        /// <summary>
        /// The ID of the connected physical port in the form of "deviceID/Connector/Port".
        /// The array must size must be one for non-gPTP and two for gPTP (domain slave/master).
        /// </summary>
        [Category("General")]
        [DisplayName("Connector")]
        [ReadOnly(true)]
        [Display(Order = 3)]
        public string MyPorts
        {
            get
            {
                // An explicit PortName takes precedence over the port IDs.
                if (PortName != null)
                {
                    return PortName;
                }

                string portsAsString = "";
                string separator = "";

                // Null IDs are skipped; for example IDs {3, null, 5} give "3; 5", and no IDs give
                // an empty string.
                foreach (int? portId in mPortIDs)
                {
                    if (portId != null)
                    {
                        portsAsString += separator + portId;
                        separator = "; ";
                    }
                }

                return portsAsString;
            }
        }

        /// <summary>
        /// The ID of the connected physical port in the form of "deviceID/Connector/Port".
        /// The array must size must be one for non-gPTP and two for gPTP (domain slave/master).
        /// </summary>
        public List<int?> PortIDs
        {
            get { return mPortIDs; }
            set { Set(ref mPortIDs, value); }
        }

        private List<int?> mPortIDs = new List<int?>();

        /// <summary>
        /// Contains all mirrored physical ports. When a physical port is mirrored an entry will be made into this ObservableCollection!
        /// </summary>
        public ObservableCollection<MirroredElement> MirroredPorts
        {
            get { return mMirroredPorts; }
            set { Set(ref mMirroredPorts, value); }
        }

        public bool IsEditable => false;
        
        public string PortName { get; set; }

        #endregion

        #region others

        private readonly ObservableCollection<Uplink> mAllUplinks;

        private ObservableCollection<MirroredElement> mMirroredPorts;

        private SelectableEnum<UplinkType> mConnections;

        /// <summary>
        /// Collection of filter at the port
        /// </summary>
        [Category("Filter")]
        [ReadOnly(false)]
        [Display(Order = 10)]
        public ObservableCollection<BasicFilter> Filters { get; protected set; } = new ObservableCollection<BasicFilter>();

        private static List<string> FilterProperty = new List<string>{"General", "Filter"};

        #endregion

        #region Methods

        public Uplink(ObservableCollection<Uplink> allUplinks, string identity)
        {
            // Must be assigned before Name, because the Name setter checks uniqueness against this
            // collection.
            mAllUplinks = allUplinks;
            Name = identity;
            IsEnabled = true;
            MirroredPorts = new ObservableCollection<MirroredElement>();
            // Setup of NW port type combobox
            Connections = new SelectableEnum<UplinkType>();

            // Set false first, then derived from the selected connection type.
            IsActive = false;
            SetIsActiveFromConnection();

            // These subscriptions to the singleton event manager are never removed here, so the
            // manager keeps this uplink alive.
            Singleton<InternEventManager>.Instance.PortAdded += OnPortAdded;
            Singleton<InternEventManager>.Instance.PortRemoved += OnPortRemoved;
            // Subscribed before the first filter is added, so the pass-all filter below gets its
            // change handler and HasFilter is computed.
            Filters.CollectionChanged += FilterCollectionChanged;
            Connections.PropertyChanged += ConnectionsChanged;

            // Every uplink starts with one filter without properties; it acts as the main
            // pass/deny filter and is kept last by Add.
            Filters.Add(new FilterWithoutProperty());
        }

        /// <summary>
        /// active state is set by the connection field (for non TSN)
        /// </summary>
        private void ConnectionsChanged(object caller, PropertyChangedEventArgs e)
        {
            // Only a change of the selected type recalculates IsActive, but every change marks the
            // configuration dirty.
            if (e.PropertyName.Equals("ItemSelected"))
            {
                SetIsActiveFromConnection();
            }            
            Singleton<InternEventManager>.Instance.FireDirtyCfg();
        }

        /// <summary>
        /// active state is set by the connection field (for non TSN)
        /// </summary>
        private void SetIsActiveFromConnection()
        {
            // USB and EthMaster types are always active; any other type makes the uplink
            // inactive.
            IsActive =
                Connections.ItemSelected == UplinkType.USB || Connections.ItemSelected == UplinkType.EthMaster;
        }

        public void Enable()
        {
            IsEnabled = true;
        }

        public void Disable()
        {
            IsEnabled = false;
        }

        /// <summary>
        /// Adds the isMirrored property to all Port
        /// </summary>
        private void OnPortAdded(object caller, Port p)
        {
            // Only mirror-capable uplinks track mirrored ports; each new port starts unmirrored.
            if (Connections.Contains(UplinkType.Mirror))
            {
                MirroredPorts.Add(new MirroredElement(p, false));
            }
        }

        /// <summary>
        /// Removes the corresponding item from mirrored Port
        /// </summary>
        private void OnPortRemoved(object caller, Port p)
        {
            foreach (MirroredElement mirroredPort in MirroredPorts)
            {
                if (mirroredPort.Port == p)
                {
                    // Breaking right after Remove is required; going on with the loop after
                    // changing the collection would throw.
                    MirroredPorts.Remove(mirroredPort);
                    break;
                }
            }
        }

        /// <summary>
        /// Unsubscribes deleted and subscribes added filters. 
        /// </summary>
        private void FilterCollectionChanged(object caller, NotifyCollectionChangedEventArgs e)
        {
            // Removed filters and their sub-properties must be unsubscribed, so that removed
            // filters no longer mark the configuration dirty.
            if (e.OldItems != null)
            {
                // Unsubscribe OldItems 
                foreach (var oldItem in e.OldItems.OfType<Filter>())
                {
                    oldItem.Filters.CollectionChanged -= SubFilterCollectionChanged;
                    oldItem.PropertyChanged -= OnPropertyChanged;

                    foreach (var property in oldItem.Filters)
                    {
                        property.PropertyChanged -= OnPropertyChanged;
                   
                    }
                }

                foreach (var oldItem in e.OldItems.OfType<FilterWithoutProperty>())
                {
                    oldItem.PropertyChanged -= OnPropertyChanged;
                }

                Singleton<InternEventManager>.Instance.FireDirtyCfg();
            }

            if (e.NewItems != null)
            {
                // Subscribe NewItems 
                foreach (var newItem in e.NewItems.OfType<Filter>())
                {
                    newItem.Filters.CollectionChanged += SubFilterCollectionChanged;
                    newItem.PropertyChanged += OnPropertyChanged;
                    
                    foreach (var property in newItem.Filters)
                    {
                        property.PropertyChanged += OnPropertyChanged;
                        
                    }
                }

                foreach (var newItem in e.NewItems.OfType<FilterWithoutProperty>())
                {
                    newItem.PropertyChanged += OnPropertyChanged;
                }

                Singleton<InternEventManager>.Instance.FireDirtyCfg();
            }

            // Set HasFilter
            HasFilter =
                Filters.Where(c => c is Filter).ToArray().Length != 0
                || Filters.Where(c =>  c is FilterWithoutProperty && c.IsPass == false).ToArray().Length != 0;

            CheckForInvalidFilter();
        }

        /// <summary>
        /// Subscribes/unsubscribes items in SubFilters
        /// </summary>
        private void SubFilterCollectionChanged(object caller, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // Unsubscribe OldItems 
                foreach (BasicFilterProperty oldItem in e.OldItems)
                {
                    oldItem.PropertyChanged -= OnPropertyChanged;
                }
                Singleton<InternEventManager>.Instance.FireDirtyCfg();
            }

            if (e.NewItems != null)
            {
                // Subscribe NewItems 
                foreach (BasicFilterProperty newItem in e.NewItems)
                {
                    newItem.PropertyChanged += OnPropertyChanged;
                }
                Singleton<InternEventManager>.Instance.FireDirtyCfg();
            }

            // Set HasFilter
            HasFilter =
                Filters.Where(c => c is Filter).ToArray().Length != 0
                || Filters.Where(c =>  c is FilterWithoutProperty && c.IsPass == false).ToArray().Length != 0;
            
            CheckForInvalidFilter();
        }

        /// <summary>
        ///  Gets informed when one of the sub filters changes
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsValid":
                    
                    // Only validity changes of single filter properties are evaluated; IsValid
                    // raised by other senders is ignored.
                    if (sender is BasicFilterProperty == false)
                    {
                        return;
                    }

                    var property = (BasicFilterProperty) sender;
                    if (property.IsValid == false)
                    {
                        // One invalid property is enough; a property turning valid needs a full
                        // rescan, as others may still be invalid.
                        HasInvalidFilter = true;
                    }
                    else
                    {
                        CheckForInvalidFilter();
                    }
                    return;
                
                case "IsPass":
                    
                    // Set HasFilter
                    HasFilter =
                        Filters.Where(c => c is Filter).ToArray().Length != 0
                        || Filters.Where(c => c is FilterWithoutProperty && c.IsPass == false).ToArray().Length != 0;
                    
                    break;

                default:
                    return;
            }

            // Reached only for IsPass; IsValid and other properties return early without marking
            // the configuration dirty.
            Singleton<InternEventManager>.Instance.FireDirtyCfg();
        }

        private void CheckForInvalidFilter()
        {
            // Scans every property of every filter that has properties.
            HasInvalidFilter = FiltersWithProperty.SelectMany(r => r.Filters).Any(f => f.IsValid == false);
        }

        /// <summary>
        /// Gets the MirroredPort in the form of "Connector number/Portnumer" for the given PortID in the form of "deviceID/Connector number/Portnumer". Null if MirroredPort not found.
        /// </summary>
        /// <param name="portRef">ID (deviceID/Connector number/Portnumer) of the higherlevel Port</param>
        internal MirroredElement GetMirroredPorts(string portRef)
        {
            foreach (MirroredElement mirroredElement in MirroredPorts)
            {
                if (mirroredElement.Port.UID == portRef)
                {
                    return mirroredElement;
                }
            }
            return null;
        }

        public bool Is(UplinkType type)
        {
            return Connections.ItemSelected == type;
        }
        
        /// <summary>
        /// Adds a new filter to the uplink. A filter Without properties is appended
        /// </summary>
        public void Add(Filter filter)
        {
            // At most 16 filters, counting the main filter; further additions are silently
            // dropped.
            if (Filters.Count == 16)
            {
                return;
            }

            // the passAllFilter hast to stay at the end
            if (Filters.Count == 0 || Filters[Filters.Count - 1] is Filter)
            {
                Filters.Add(filter); 
                return; 
            }

            Filters.Insert(Filters.Count - 1, filter);
        }

        /// <summary>
        /// Returns true if every frames passes the filter. false  if blocked
        /// </summary>
        /// <returns></returns>
        internal bool GetMainPassStatusFilter()
        {
            // Relies on a FilterWithoutProperty being present, as the constructor adds one;
            // without it this throws a NullReferenceException.
            return Filters.FirstOrDefault(c => c is FilterWithoutProperty).IsPass;
        }

        /// <summary>
        /// Sets the main allow/deny filter
        /// </summary>
        internal void SetMainPassStatusFilter(bool SparePassFilter)
        {
            // Same precondition as GetMainPassStatusFilter: the main filter must exist.
            Filters.FirstOrDefault(c => c is FilterWithoutProperty).IsPass = SparePassFilter;
        }
        
        public List<string> GetFilterProperty()
        {
            return FilterProperty;
        }

        public ISelectableModel GetChild()
        {
            return null;
        }

        public ISelectableModel GetParent()
        {
            return null;
        }

        public ISelectableModel GetBrother()
        {
            return null;
        }

        public ISelectableModel GetNext()
        {
            return null;
        }

        public bool HasNext()
        {
            return false;
        }

        public bool HasChild()
        {
            return false;
        }

        public bool HasParent()
        {
            return false;
        }

        public bool HasBrother()
        {
            return false;
        }

        public ISelectableModel GetLastChild()
        {
            return null;
        }

        public ISelectableModel GetSister()
        {
            return null;
        }

        public ISelectableModel GetPrevious()
        {
            return null;
        }

        public bool HasPrevious()
        {
            return false;
        }

        public bool HasSister()
        {
            return false;
        }

        public bool GetPropertyIsEnabled(string propertyName)
        {
            // A disabled uplink makes every property read-only.
            if (IsEnabled == false)
            {
                return false;
            }

            switch (propertyName)
            {
                case "IsActive":
                    // IsActive can be edited by hand only for types that do not set it
                    // automatically.
                    return Connections.ItemSelected != UplinkType.USB && Connections.ItemSelected != UplinkType.EthMaster;
                
                default:
                    break;
            }

            return true;
        }

        public bool GetPropertyVisibility(string propertyName)
        {
            return true;
        }

        #endregion
    }
}
