/*
 * Filter property listing every physical port of all networks, each with an active flag, and
 * keeping a summary text and the validity flag in step with those flags. Each constructor
 * subscribes to the shared port added and removed events. It hooks the collection's change event
 * before filling the list, from the current networks or from another instance's ports. Any
 * addition, removal or port property change reruns SetAllSelected, which rebuilds AllSelected and
 * IsValid.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Manager;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Event;

using Vector.HardwareConfigurator.Model.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Util
{
    public class FilterPorts : BasicFilterProperty
    {
        public ObservableCollection<FilterPort> AllPorts { get; private set; }

        /// <summary>
        /// Yields the Port objects of active entries only, evaluated again on each enumeration.
        /// </summary>
        public IEnumerable<Port> ActivePorts => AllPorts.Where(p => p.IsActiv).Select(f => f.MyPort);

        public bool All { get => mAll; set => Set(ref mAll, value); }

        public FilterPorts(Filter owner) : base(FilterType.Port, owner)
        {
            InternEventManager.Instance.PortRemoved += OnPortRemoved;
            InternEventManager.Instance.PortAdded += OnPortAdded;

            AllPorts = new ObservableCollection<FilterPort>();
            // Hooked before any port is added, so each added entry gets its PropertyChanged
            // handler and the summary is computed for the initial list.
            AllPorts.CollectionChanged += AllPorts_CollectionChanged;

            foreach (var segment in CollectionManager.Instance.Networks.SelectMany(n => n.Segments))
            {
                foreach (var port in segment.PhysicalPorts)
                {
                    // The network name comes from the segment that owns the port, and new entries
                    // start inactive.
                    AllPorts.Add(
                        new FilterPort(port, Owner)
                        {
                            MyNetwork = segment.Network.Name
                        });
                }
            }
        }

        public FilterPorts(FilterPorts source, Filter filter) :
            base(source, filter)
        {
            InternEventManager.Instance.PortRemoved += OnPortRemoved;
            InternEventManager.Instance.PortAdded += OnPortAdded;

            AllPorts = new ObservableCollection<FilterPort>();
            AllPorts.CollectionChanged += AllPorts_CollectionChanged;

            foreach (var p in source.AllPorts)
            {
                // Each copy keeps its source entry's port, network, active flag and Owner.
                AllPorts.Add(new FilterPort(p));
            }
        }

        public FilterPorts(FilterPorts src) : base(src)
        {
            InternEventManager.Instance.PortRemoved += OnPortRemoved;
            InternEventManager.Instance.PortAdded += OnPortAdded;

            AllPorts = new ObservableCollection<FilterPort>();
            AllPorts.CollectionChanged += AllPorts_CollectionChanged;

            foreach (var p in src.AllPorts)
            {
                AllPorts.Add(new FilterPort(p));
            }
        }

        public string AllSelected { get => mAllSelected; private set => Set(ref mAllSelected, value); }

        private void AllPorts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Removed entries are detached and new ones attached, so only ports still in the list
            // drive the summary.
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged -= item_PropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += item_PropertyChanged;
                }
            }

            SetAllSelected();
        }

        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change of a port, not only IsActiv, rebuilds the summary.
            if (sender is FilterPort)
            {
                SetAllSelected();
            }
        }

        private void SetAllSelected()
        {
            // Counts active ports while joining their names with commas, then swaps in a resource
            // string unless exactly one of several ports is active. With three ports, one active
            // keeps its name such as "P1 (N)", two give Multiple and three give
            // AllFiltersSelected. None active gives NoFilterSelected and IsValid false. A lone
            // active port hits the all-selected test first.
            int i = 0;
            AllSelected = "";
            if (AllPorts.Count > 0)
            {
                var sep = "";
                foreach (var s in AllPorts)
                {
                    if (s.IsActiv)
                    {
                        AllSelected += sep + s.Name;
                        sep = ",";
                        i++;
                        // Set for each active port, so a single active port makes the property
                        // valid.
                        IsValid = true;
                    }
                }
                if (i == 0)
                {
                    IsValid = false;
                    AllSelected = FilterResource.NoFilterSelected;
                }
                else if (i == AllPorts.Count)
                {
                    AllSelected = FilterResource.AllFiltersSelected;
                }
                else if (i == 1)
                {
                    return;
                }
                else
                {
                    AllSelected = FilterResource.Multiple;
                }
            }
            else
            {
                AllSelected = FilterResource.NoFilterSelected;
                IsValid = false;
            }
        }

        private void OnPortRemoved(object sender, Port e)
        {
            foreach (var p in AllPorts)
            {
                // Matches by name and removes the first match. The break is required because
                // changing the collection while the foreach is still running would throw on the
                // next step.
                if (p.MyPort.Name == e.Name)
                {
                    AllPorts.Remove(p);
                    break;
                }
            }
        }

        private void OnPortAdded(object sender, Port port)
        {
            // Virtual ports are never listed, and a port whose name is already present is not
            // added twice.
            if (port is VirtualPort)
            {
                return;
            }

            foreach (var item in AllPorts)
            {
                if (item.MyPort.Name == port.Name)
                {
                    return;
                }
            }

            AllPorts.Add(new FilterPort(port, Owner)
            {
                MyNetwork = port.LinkedToSegment.Network.Name
            });
        }

        public string MyPortSelected
        {
            // Unlike AllSelected, this is always the full comma-joined list of active port names,
            // and it is empty when no port is active.
            get
            {
                string result = "";
                string sep = "";

                foreach (FilterPort port in AllPorts)
                {
                    if (port.IsActiv)
                    {
                        result += sep + port.Name;
                        sep = ",";
                    }
                }
                return result;
            }
        }

        public override object Clone()
        {
            return new FilterPorts(this);
        }
        public override object Clone(Filter owner)
        {
            return new FilterPorts(this, owner);
        }
        private string mAllSelected = FilterResource.NoFilterSelected;
        private bool mAll;

        public FilterPort Get(string uniqueId)
        {
            foreach (FilterPort v in AllPorts)
            {
                // Entries are scanned in order. An entry whose port is a VirtualPort ends the
                // search with null, so only entries before it can match by UID.
                if ((v.MyPort as VirtualPort) != null)
                    return null;
                if (v.MyPort.UID == uniqueId)
                    return v;
            }

            return null;
        }
    }
}
