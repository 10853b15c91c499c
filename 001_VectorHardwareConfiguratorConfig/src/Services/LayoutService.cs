/*
 * Keeps the editable layout of networks, segments and ports, together with the shared uplink list,
 * in step with the hardware service. When the service is built, and again whenever the variant or
 * the configuration changes, the variant supplies the per-device limits and the uplink set. The
 * configuration is then turned into networks, VLANs, segments and ports through the same
 * AddSegment and AddPort calls that user edits use. Those calls check the limits, link items into
 * the model and switch off uplinks that share a newly linked physical port's number, then update
 * the selection, log and raise events. The remove calls undo this from the ports upward and switch
 * uplinks back on. The remaining methods move the selection through the network, segment and port
 * tree in depth-first order, wrapping around at either end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationInterface.Dialog;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.Model.Utils;
using Vector.HardwareConfigurator.Plugins;
using XlDeviceAccess.Contracts;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Event;
using Vector.HardwareConfigurator.ConfigurationInterface.Properties;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Segment = Vector.HardwareConfigurator.ConfigurationInterface.Item.Model.Segment;
using Port = Vector.HardwareConfigurator.ConfigurationInterface.Item.Model.Port;
using Uplink = Vector.HardwareConfigurator.ConfigurationInterface.Item.Model.Uplink;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    public class LayoutService : NotifyPropertyChanged, ILayoutService
    {

        /// <summary>
        /// Each add and remove event is raised after the model has changed, so handlers already see
        /// the new state.
        /// </summary>
        public event EventHandler<Network> NetworkAdded;
        public event EventHandler<Network> NetworkRemoved;
        public event EventHandler<Segment> SegmentAdded;
        public event EventHandler<Segment> SegmentRemoved;
        public event EventHandler<Port> PortAdded;
        public event EventHandler<Port> PortRemoved;
        /// <summary>
        /// The four limit events are raised on every assignment in the matching setter, even when
        /// the value does not change.
        /// </summary>
        public event EventHandler MaxAvailableSegmentsChanged;
        public event EventHandler MaxAvailableVirtualPortsChanged;
        public event EventHandler MaxAvailablePhysicalPortsChanged;
        public event EventHandler MaxAvailableVLANsChanged;

        private readonly IHardwareService mHardwareService;
        private readonly IDialogService mDialogService;
        readonly ISelectionService mSelectionService;
        private readonly ILoggerService mLoggerService;

        /// <summary>
        /// Used only to ask whether the current device connection is Ethernet before a port takes
        /// over an EthMaster uplink.
        /// </summary>
        private IXlApiService mXlApiService;
        readonly IPortDictionaryService mPortDictionaryService;

        private int mMaxAvailableVirtualPorts;
        private int mMaxAvailablePhysicalPorts;
        private int mMaxAvailableSegment;
        private int mMaxAvailableVLANs;

        public Layout Layout { get; set; }
        /// <summary>
        /// Comes from the constructor, so other holders of the same collection see it being cleared
        /// and refilled whenever the variant is reloaded.
        /// </summary>
        private ObservableCollection<Uplink> Uplinks { get; set; }

        /// <summary>
        /// The current variant and configuration are loaded before the change handlers are
        /// attached, so the initial load runs once here and later loads run through the handlers.
        /// The variant is loaded first so the limits are set before the configuration's segments
        /// and ports are checked against them.
        /// </summary>
        public LayoutService(IHardwareService hardwareService, IDialogService dialogService, ISelectionService selectionService, ILoggerService loggerService, IXlApiService xlApiService, IPortDictionaryService portDictionaryService, ObservableCollection<Uplink> uplinks)
        {
            mHardwareService = hardwareService;
            mDialogService = dialogService;
            mSelectionService = selectionService;
            mLoggerService = loggerService;
            mPortDictionaryService = portDictionaryService;
            Uplinks = uplinks;
            mXlApiService = xlApiService;

            LoadVariant(mHardwareService.HardwareVariant);
            LoadConfiguration(mHardwareService.HardwareConfiguration, mHardwareService.HardwareVariant);

            mHardwareService.HardwareVariantChanged += MHardwareService_HardwareVariantChanged;
            mHardwareService.HardwareConfigurationChanged += MHardwareService_HardwareConfigurationChanged;
        }

        /// <summary>
        /// Filled by LoadVariant from the variant's per-device counts. A count the variant does not
        /// give becomes 0, and then no item of that kind can be added.
        /// </summary>
        public int MaxAvailableVirtualPorts { get => mMaxAvailableVirtualPorts; private set { mMaxAvailableVirtualPorts = value; MaxAvailableVirtualPortsChanged?.Invoke(this, new EventArgs()); } }
        public int MaxAvailablePhysicalPorts { get => mMaxAvailablePhysicalPorts; private set { mMaxAvailablePhysicalPorts = value; MaxAvailablePhysicalPortsChanged?.Invoke(this, new EventArgs()); } }
        public int MaxAvailableSegments { get => mMaxAvailableSegment; private set { mMaxAvailableSegment = value; MaxAvailableSegmentsChanged?.Invoke(this, new EventArgs()); } }
        /// <summary>
        /// This is the only limit that also raises PropertyChanged, so bindings to
        /// MaxAvailableVLANs update.
        /// </summary>
        public int MaxAvailableVLANs { get => mMaxAvailableVLANs; private set { mMaxAvailableVLANs = value; MaxAvailableVLANsChanged?.Invoke(this, new EventArgs()); OnPropertyChanged(this, "MaxAvailableVLANs"); } }

        /// <summary>
        /// These views are recomputed from Layout on every read, so they reflect changes at once
        /// but cost a full walk each time.
        /// </summary>
        public IEnumerable<Network> Networks { get { return Layout.Networks.AsEnumerable(); } }
        public IEnumerable<Segment> Segments { get { return Layout.Networks.SelectMany(n => n.Segments); } }
        public IEnumerable<Port> Ports { get { return Layout.Networks.SelectMany(n => n.Segments).SelectMany(s => s.Ports); } }

        public int SegmentsCount() { return Layout.Networks.SelectMany(n => n.Segments).Count(); }
        public int PhysicalPortsCount() { return Layout.Networks.SelectMany(n => n.Segments).SelectMany(s => s.PhysicalPorts).Count(); }
        public int VirtualPortsCount() { return Layout.Networks.SelectMany(n => n.Segments).SelectMany(s => s.VirtualPorts).Count(); }

        /// <summary>
        /// Valid VLANs are grouped by identifier, so an identifier used in several networks counts
        /// once. Example: network A holds valid IDs 10 and 20 and network B holds 10, which gives
        /// 2.
        /// </summary>
        public int VLANsCount { get => Networks.SelectMany(s => s.VLans).Where(v => v.IsValid).GroupBy(v => v.Identifier).Count(); }

        /// <summary>
        /// Iterates over a copy because RemoveNetwork takes networks out of Layout.Networks. The
        /// selection and the service's configuration are cleared afterwards.
        /// </summary>
        public void Reset()
        {
            foreach (Network network in new List<Network>(Networks))
            {
                RemoveNetwork(network);
            }

            mSelectionService.Reset();
            mHardwareService.HardwareConfiguration = null;
        }

        /// <summary>
        /// Subscribing to the VLAN collection keeps every network's CanAddVLAN flag in line with
        /// the device VLAN limit while the network is part of the layout.
        /// </summary>
        private void AddNetwork(Network network)
        {
            Layout.Networks.Add(network);
            network.VLans.CollectionChanged += OnVLANCollectionChanged;
            NetworkAdded?.Invoke(this, network);
            mLoggerService.WriteLine(Singleton<Properties.STRResourceManager>.Instance.GetString(Properties.Resources.NetworkAdded, network.Name));
        }

        /// <summary>
        /// Segments are removed through RemoveSegment, working on a copy of the list, so their
        /// ports are unlinked and their uplinks re-enabled before the network leaves the layout and
        /// the VLAN handler is detached.
        /// </summary>
        public void RemoveNetwork(Network network)
        {
            foreach (Segment segment in new List<Segment>(network.Segments))
            {
                RemoveSegment(segment);
            }
            network.VLans.CollectionChanged -= OnVLANCollectionChanged;
            Layout.Networks.Remove(network);
            NetworkRemoved?.Invoke(this, network);
        }

        /// <summary>
        /// Handles three cases. An unlinked segment is added only below the segment limit. A
        /// segment already in the target network is refused. A segment in another network is moved:
        /// its ports are remembered, the segment is removed with them, then it is linked and the
        /// ports are added again. A null or unknown network is added to the layout first; null
        /// becomes a new network named "Ethernet1". Returns true only when the segment was linked.
        /// </summary>
        public bool AddSegment(Segment segment, Network network)
        {
            List<Port> ports = new List<Port>();
            if (segment.Network == null)
            {
                // Example: with a limit of 4 and 4 segments already in the layout, 4 >= 4 and the
                // call returns false. Moved segments skip this check because they are already
                // counted.
                if (this.SegmentsCount() >= MaxAvailableSegments) { return false; }
            }
            else if (segment.Network == network)
                return false;
            else
            {
                // Copied before RemoveSegment, which unlinks every port and empties the segment.
                ports.AddRange(segment.Ports);
                RemoveSegment(segment);
            }

            // A network enters the layout only here, so a network built elsewhere is added when
            // its first segment arrives.
            if (!Networks.Contains(network))
            {
                network = network
                    ?? new Network(Layout, mHardwareService.HardwareVariant.SupportsVLAN, "Ethernet1");

                AddNetwork(network);
            }

            segment.LinkToNetwork(network);
            // The ports' uplinks were off while they were in the segment: they go off again without asking.
            foreach (Port port in ports)
            {
                if (port is PhysicalPort pp) { AddPort(pp, segment, true); }
                else { AddPort((VirtualPort)port, segment); }
            }
            // The log names the segment kind: "Switch" for switch segments and "Direct Link" for
            // any other kind.
            mLoggerService.WriteLine(Singleton<Properties.STRResourceManager>.Instance.GetString(Properties.Resources.SegmentAdded, segment is Vector.HardwareConfigurator.ConfigurationInterface.Item.Model.Switch ? "Switch" : "Direct Link", segment.Name, network.Name));
            mSelectionService.Select(segment);
            SegmentAdded?.Invoke(this, segment);
            return true;
        }

        /// <summary>
        /// Throws InvalidOperationException for a segment not found in any network. Ports go first
        /// so their uplinks are re-enabled, then the segment leaves its network. A network left
        /// with no segments is removed as well.
        /// </summary>
        public void RemoveSegment(Segment segment)
        {
            if (!Segments.Contains(segment))
            {
                throw new InvalidOperationException("Cannot remove segment that is not part of the layout.");
            }
            foreach (Port port in new List<Port>(segment.Ports))
            {
                RemovePort(port);
            }

            Network network = segment.Network;
            network.RemoveSegment(segment);

            SegmentRemoved?.Invoke(this, segment);
            if (!network.Segments.Any())
            {
                RemoveNetwork(network);
            }
        }

        /// <summary>
        /// Checks run in order: the device physical-port limit, then the segment's own capacity,
        /// then uplink conflicts for a port not yet linked. A port already linked to this same
        /// segment is refused. With forceAdd every uplink on the port's number is disabled without
        /// asking. Otherwise the user confirms each one, and a refusal returns false. On success
        /// the port is linked, selected, logged and announced through both the event and the
        /// InternEventManager.
        /// </summary>
        public bool AddPort(PhysicalPort pp, Segment segment, bool forceAdd = false)
        {
            // A port that is already linked is already counted. Example: with a limit of 8 and 8
            // ports in use, a new port gives 9 > 8 and is refused, while a port moved between
            // segments gives 8 and passes.
            int numPP = pp.IsLinkedToSegment ? PhysicalPortsCount() : PhysicalPortsCount() + 1;
            if (numPP > MaxAvailablePhysicalPorts)
            {
                mLoggerService.WriteLine("Max Number of physical ports reached.");
                return false;
            }

            if (!segment.CanAddPPort())
            {
                mLoggerService.WriteLine("Physical port cannot be added to this segment.");
                return false;
            }

            if (!pp.IsLinkedToSegment)
            {
                // Compared with uplink PortIDs, which LoadUplinksFromVariant stores as the
                // variant's PortID plus one.
                int ppNumber = pp.PhysicalPortNumberAsInt;

                foreach (Uplink up in Uplinks.Where((up) => up.PortIDs.Contains(ppNumber)))
                {
                    if (forceAdd) { up.Disable(); }
                    else
                    {
                        // The Yes/No warning is shown only when the uplink is the EthMaster kind
                        // and the device is currently reached over Ethernet. Every other
                        // conflicting uplink gets the OK/Cancel prompt.
                        if (up.Is(Networkinterfaces.ConfigData.Uplink.UplinkType.EthMaster) && mXlApiService.GetConnectionInfo() == ConnectionType.Ethernet)
                        {
                            if (mDialogService.ShowPopUp("Adding the port on connector [" + pp.PhysicalPortNumber + "] will disable the ethernet connection to this device once the configuration is written. In order to connect to this device again remove and reattach the power cable and then connect via USB. Continue?",
                                                       ButtonOptions.YesNo).Item2 == CloseOptions.Yes)
                                up.Disable();
                            else
                                return false;

                        }
                        else
                        {
                            if (mDialogService.ShowPopUp(Singleton<Properties.STRResourceManager>.Instance.GetString(Properties.Resources.RemovePortFromUplinks, pp.PhysicalPortNumber),
                                                       ButtonOptions.OKCancel).Item2 == CloseOptions.OK)
                                up.Disable();
                            else
                                return false;
                        }
                    }
                }
            }
            else if (pp.LinkedToSegment == segment) { return false; }

            segment.AddPort(pp);
            mSelectionService.Select(pp);
            mLoggerService.WriteLine("Physical port '" + pp.Name + "' added to " + segment.Name);
            PortAdded?.Invoke(this, pp);
            Singleton<InternEventManager>.Instance.FirePortAdded(pp);

            return true;
        }

        /// <summary>
        /// The segment's capacity is checked before the device virtual-port limit, the reverse of
        /// the physical-port order. Virtual ports have no uplinks, so nothing is prompted or
        /// disabled.
        /// </summary>
        public bool AddPort(VirtualPort vp, Segment segment)
        {
            if (!segment.CanAddVPort())
            {
                mLoggerService.WriteLine("Virtual port cannot be added to this segment.");
                return false;
            }

            // Example: with a limit of 16 and 16 virtual ports in use, an unlinked port gives 17 >
            // 16 and is refused, while a linked port being moved gives 16 and passes.
            int numVP = vp.IsLinkedToSegment ? VirtualPortsCount() : VirtualPortsCount() + 1;
            if (numVP > MaxAvailableVirtualPorts)
            {
                mLoggerService.WriteLine("Max Number of virtual ports reached.");
                return false;
            }

            if (vp.IsLinkedToSegment && vp.LinkedToSegment == segment) { return false; }

            segment.AddPort(vp);
            mSelectionService.Select(vp);
            mLoggerService.WriteLine("Virtual port '" + vp.Name + "' added to " + segment.Name);
            PortAdded?.Invoke(this, vp);
            Singleton<InternEventManager>.Instance.FirePortAdded(vp);

            return true;
        }

        /// <summary>
        /// Does nothing for an unlinked port. For a physical port, the first uplink whose PortIDs
        /// hold the port's number is re-enabled after unlinking, handing the connector back to that
        /// uplink.
        /// </summary>
        public void RemovePort(Port port)
        {
            if (!port.IsLinkedToSegment) { return; }
            Segment segment = port.LinkedToSegment;
            segment.RemovePort(port);
            port.LinkedToSegment = null;

            (port as PhysicalPort)?.Let(pPort => Uplinks.FirstOrDefault(u => u.PortIDs.Contains(pPort.PhysicalPortNumberAsInt)).Maybe(u => u.Enable()));

            mLoggerService.WriteLine("Port '" + port.Name + "' removed from " + segment.Name);
            PortRemoved?.Invoke(this, port);
            Singleton<InternEventManager>.Instance.FirePortRemoved(port);
        }

        #region LoadConfig

        /// <summary>
        /// A null variant leaves the previous limits and uplinks in place. The values are read from
        /// the hardware service's current variant; both callers pass that same variant. The VLAN
        /// limit defaults to 32 when the variant gives none, while the other limits default to 0.
        /// </summary>
        private void LoadVariant(IHWVariant hwVariant)
        {
            if (hwVariant == null) { return; }
            MaxAvailableVirtualPorts = mHardwareService.HardwareVariant.NumberOfVirtualPortsPerDevice ?? 0;
            MaxAvailablePhysicalPorts = mHardwareService.HardwareVariant.NumberOfPhysicalPortsPerDevice ?? 0;
            MaxAvailableSegments = mHardwareService.HardwareVariant.NumberOfSegmentsPerDevice ?? 0;
            MaxAvailableVLANs = mHardwareService.HardwareVariant.NumberOfVLANsPerDevice ?? 32;
            LoadUplinksFromVariant(hwVariant);
        }

        /// <summary>
        /// The layout is built before the uplinks because LoadUplinksFromConfiguration rebuilds the
        /// uplink set from the variant. Which uplinks end up switched off therefore comes from the
        /// configuration's channels, not from the forced AddPort calls made while the layout loads.
        /// </summary>
        private void LoadConfiguration(HardwareConfiguration hwConfiguration, IHWVariant hwVariant)
        {
            LoadLayoutFromConfiguration(hwConfiguration, hwVariant);
            LoadUplinksFromConfiguration(hwConfiguration, hwVariant);
        }

        /// <summary>
        /// Rebuilds the uplink list from scratch. Uplinks are named by 1-based position, each is
        /// limited to the connection types the variant allows, and the first allowed type is
        /// preselected. Example: for the second variant uplink with PortID 0, the result is
        /// "Uplink2" with PortIDs {1}.
        /// </summary>
        private void LoadUplinksFromVariant(IHWVariant hwVariant)
        {
            if (hwVariant == null) { return; }

            Uplinks.Clear();
            int uplinkNumber = 0;

            foreach (IUplink ut in hwVariant.Uplinks)
            {
                uplinkNumber++;

                Uplink uplink = new Uplink(Uplinks, "Uplink" + uplinkNumber);

                if (ut.PortID is not null)
                {
                    // The variant's port id is shifted by one to match PhysicalPortNumberAsInt,
                    // which AddPort and RemovePort use to find an uplink.
                    uplink.PortIDs.Add(ut.PortID + 1);
                    uplink.PortName = ut.PortName;
                }

                uplink.Connections.SubsetTo(ut.AllowedUplinks);
                uplink.Connections.SelectItem(0);

                Uplinks.Add(uplink);
            }
        }

        /// <summary>
        /// Returns after the rebuild when there is no configuration, which leaves the variant
        /// defaults.
        /// </summary>
        private void LoadUplinksFromConfiguration(HardwareConfiguration hwConfiguration, IHWVariant hwVariant)
        {
            LoadUplinksFromVariant(hwVariant);
            if (hwConfiguration == null) { return; }

            /* Deactivate all strictly used ports in the config */
            hwConfiguration.VectorInterfaceConfigurations.SelectMany((hw) => hw.EthernetConfiguration.EthChannels.EmptyIfNull()).ForEach(ethChannel =>
            {
                // A channel with a port reference is used by a port in some segment, so the uplink
                // on that physical port number is switched off.
                Uplinks.FirstOrDefault(u => u.PortIDs.Contains(ethChannel.PhysicalPortNumber)).Maybe(u =>
                {
                    if (ethChannel.PortRef != null) { u.Disable(); }
                });
            });

            // Each configured uplink is mapped to a local uplink by type, and for Ethernet and
            // mirror uplinks also by port number. When nothing matches, the entry is skipped. A
            // match gets that type selected, its filters loaded and its spare pass filter applied.
            foreach (Model.AbstractDataModel.Uplink uplink in hwConfiguration.VectorInterfaceConfigurations.SelectMany((hw) => hw.Uplinks.EmptyIfNull()))
            {
                switch (uplink)
                {
                    case USBUplink usbUplink:
                        UplinkWithType(Networkinterfaces.ConfigData.Uplink.UplinkType.USB)?.Let(uplinkConfig =>
                        {
                            if (usbUplink.Filters is not null)
                            {
                                LoadFilterRuleFromAnd(usbUplink.Filters, uplinkConfig);
                            }
                            uplinkConfig.SetMainPassStatusFilter(usbUplink.SparePassFilter);
                        });
                        break;
                    case VectorEthernetUplink vEthernetUplink:
                        // Only the first channel's port number is used. With no channels the id is
                        // null, and any uplink that allows EthMaster can match.
                        UplinkWithType(Networkinterfaces.ConfigData.Uplink.UplinkType.EthMaster, vEthernetUplink.EthChannels.FirstOrDefault()?.PhysicalPortNumber)?.Let(uplinkConfig =>
                        {
                            if (vEthernetUplink.Filters is not null)
                            {
                                LoadFilterRuleFromAnd(vEthernetUplink.Filters, uplinkConfig);
                            }
                            uplinkConfig.SetMainPassStatusFilter(vEthernetUplink.SparePassFilter);
                        });
                        break;
                    case MirrorUplink mirrorUplink:
                        UplinkWithType(Networkinterfaces.ConfigData.Uplink.UplinkType.Mirror, mirrorUplink.EthChannel?.PhysicalPortNumber)?.Let(uplinkConfig =>
                        {
                            if (mirrorUplink.Filters is not null)
                            {
                                LoadFilterRuleFromAnd(mirrorUplink.Filters, uplinkConfig);
                            }
                            // Only mirror uplinks carry an enabled flag in the configuration, so
                            // only they set IsActive here.
                            uplinkConfig.IsActive = mirrorUplink.Enabled;
                            uplinkConfig.SetMainPassStatusFilter(mirrorUplink.SparePassFilter);
                        });
                        break;
                }
            }
        }

        private Uplink UplinkWithType(Networkinterfaces.ConfigData.Uplink.UplinkType type, int? id = null)
        {
            // The uplink must allow the type and, when an id is given, sit on that port; the picked
            // uplink then has that type selected.
            Uplink uplink = Uplinks.FirstOrDefault(u => u.Connections.Contains(type) && (!id.HasValue || u.PortIDs.Contains(id)));
            // Null means no uplink qualifies, and callers skip it through ?.Let.
            if (uplink != null)
            {
                uplink.Connections.ItemSelected = type;
            }
            return uplink;
        }

        /// <summary>
        /// Each And entry becomes one Filter that keeps the entry's pass flag and is added to the
        /// destination uplink. An Or operator becomes a port property whose referenced ports are
        /// marked active; references that do not resolve to a FilterPort are ignored. An Equal
        /// operator becomes a direction or value property. Any other operator kind is ignored.
        /// </summary>
        private void LoadFilterRuleFromAnd(IEnumerable<And> list, Uplink dest)
        {
            foreach (And and in list)
            {
                Filter filter = new Filter(and.PassFilter);
                dest.Add(filter);
                foreach (FilterOperatorBase filterOperator in and.FilterOperators)
                {
                    switch (filterOperator)
                    {
                        case Or or:
                            FilterPorts filterPorts = new FilterPorts(filter);
                            foreach (PortReference port in or.Ports)
                            {
                                (filterPorts.Get(port.PortRef) as FilterPort)?.Let(x => x.IsActiv = true);
                            }
                            filter.AddProperty(filterPorts);
                            break;
                        case Equal e:
                            // Unknown field names and, for Direction, unknown directions are skipped
                            // without a message.
                            if (Enum.TryParse(e.Field, out FilterType type))
                            {
                                // The Direction value is parsed into Dir. A value that does not
                                // parse adds no property.
                                if (type == FilterType.Direction)
                                {
                                    if (Enum.TryParse(e.Value, out Dir dir))
                                    {
                                        filter.AddProperty(new FilterDirection(filter) { Direction = dir });
                                    }
                                }
                                else
                                {
                                    // The value is rewritten in the configuration object itself. A
                                    // value made only of decimal digits is read as decimal, and
                                    // anything else is read as hex, so both come out as uppercase
                                    // hex. Example: "2048" becomes "800" and "88F7" stays "88F7".
                                    // A value that fits neither reading throws FormatException.
                                    if (type == FilterType.EtherType)
                                    {
                                        if (int.TryParse(e.Value, out int ethertype))
                                        {
                                            e.Value = ethertype.ToString("X");
                                        }
                                        else
                                        {
                                            e.Value = Convert.ToInt32(e.Value, 16).ToString("X");
                                        }
                                    }
                                    // Same rewriting as for EtherType, but the hex reading goes
                                    // through a byte. Example: "10" becomes "A" and "1F" stays
                                    // "1F". A hex value above FF throws OverflowException, while
                                    // decimal values are taken as any int.
                                    if (type == FilterType.VanDongenID)
                                    {
                                        if (int.TryParse(e.Value, out int tpcp))
                                        {
                                            e.Value = tpcp.ToString("X");
                                        }
                                        else
                                        {
                                            e.Value = Convert.ToByte(e.Value, 16).ToString("X");
                                        }
                                    }
                                    FilterProperty filterProperty = new FilterProperty(type, e.Value, e.Prefix, filter);
                                    filter.AddProperty(filterProperty);
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless both a variant and a configuration exist. Physical ports are
        /// prepared first so LoadPort can match segment ports to them by UID. Each Ethernet
        /// configuration gives one network, and its VLANs are filled before any segment is added.
        /// Those VLAN inserts therefore happen before the network is subscribed and do not run the
        /// VLAN limit handler. The first network built is selected at the end.
        /// </summary>
        private void LoadLayoutFromConfiguration(HardwareConfiguration hwConfiguration, IHWVariant hwVariant)
        {
            if (hwVariant == null || hwConfiguration == null) { return; }
            Network firstNetwork = null;
            List<PhysicalPort> pPortsInCfg = LoadPhysicalPorts(hwConfiguration, hwVariant);
            foreach (AbstractEthernetConfiguration configuration in hwConfiguration.AbstractEthernetConfigurations)
            {
                // The network joins the layout only when AddSegment adds its first segment.
                Network network = new Network(Layout, hwVariant.SupportsVLAN, configuration.NetworkName);
                if (firstNetwork == null)
                    firstNetwork = network;
                AddVlansFromConfig(configuration, network, hwVariant);
                foreach (Model.AbstractDataModel.Segment abstractSegment in configuration.Segments.EmptyIfNull())
                {
                    AddSegmentFromConfig(abstractSegment, hwVariant, network, pPortsInCfg);
                }
            }
            if (firstNetwork != null)
                mSelectionService.Select(firstNetwork);
        }

        /// <summary>
        /// Builds a Switch or a DirectLink from the saved segment, adds it to the network, then
        /// loads its ports. The ports must come after AddSegment because TransferVlans reads the
        /// port's segment network. For a Switch, the variant's per-segment port counts must be set,
        /// or reading .Value throws InvalidOperationException.
        /// </summary>
        private void AddSegmentFromConfig(Model.AbstractDataModel.Segment abstractSegment, IHWVariant hwVariant, Network network, List<PhysicalPort> pPortsInCfg)
        {
            Segment segment;
            if (abstractSegment.SegmentType == Model.AbstractDataModel.SegmentEnumType.Switch)
            {
                segment = new Item.Model.Switch(abstractSegment.Name,
                                           hwVariant.NumberOfPhysicalPortsPerSegment.Value,
                                           hwVariant.NumberOfVirtualPortsPerSegment.Value)
                {
                    SwitchMode = abstractSegment.SwitchFrameForwardType
                };

                (segment as Item.Model.Switch).ForwardGPTP = abstractSegment.ForwardGPTP;
            }
            else
            {
                segment = new DirectLink(abstractSegment.Name);
            }
            segment.PowerOnState = abstractSegment.PowerOnState;
            segment.PowerOffState = abstractSegment.PowerOffState;
            AddSegment(segment, network);
            foreach (Model.AbstractDataModel.Port port in abstractSegment.Ports.EmptyIfNull())
            {
                LoadPort(pPortsInCfg, port, segment, hwVariant);
            }
            // Direct-link settings are applied after the ports are loaded. The saved master port
            // is looked up by name with First, which throws InvalidOperationException when no item
            // has that name.
            if (segment is DirectLink directLink)
            {
                directLink.Transparency = abstractSegment.LinkTransparency;
                directLink.LTMasterSlave = abstractSegment.LTMasterSlave;
                if (abstractSegment.LTMasterPort != null)
                {
                    string masterPortName = abstractSegment.LTMasterPort.Name;
                    directLink.LTMasterPort.SelectItem(directLink.LTMasterPort.ItemSource.First(x => x.Name.Equals(masterPortName)));
                }
            }
        }

        /// <summary>
        /// Skipped when the variant has no VLAN support or the configuration has no VLAN list. The
        /// configuration's list is sorted in place by id, and VLANs the network already contains
        /// are skipped.
        /// </summary>
        private static void AddVlansFromConfig(AbstractEthernetConfiguration absCfg, Network network, IHWVariant hwVariant)
        {
            if (!hwVariant.SupportsVLAN || absCfg.VLANs == null) { return; }
            absCfg.VLANs.Sort((x, y) => x.VLANId.CompareTo(y.VLANId));
            foreach (Model.AbstractDataModel.VLAN vlan in absCfg.VLANs)
            {
                VLan newVlAN = new VLan(vlan.Name, vlan.VLANId) { UID = vlan.UniqueId };

                if (!network.ContainsVLAN(newVlAN))
                {
                    // Inserting at Count - 1 keeps the network's last entry at the end, so the
                    // network must already hold at least one entry. Example: [X] with ids 20 and
                    // 10 sorts to 10, 20, then gives [10, X] and then [10, 20, X].
                    network.VLans.Insert(network.VLans.Count - 1, newVlAN);
                }
            }
        }

        /// <summary>
        /// A saved port whose UID matches a prepared physical port reuses that port and is added
        /// with forceAdd, so loading never prompts. Any other saved port becomes a new VirtualPort
        /// with the saved UID and name. The egress untag setting and VLANs are then copied onto
        /// whichever port was used.
        /// </summary>
        private void LoadPort(IEnumerable<PhysicalPort> pPortsInCfg, Model.AbstractDataModel.Port port, Segment segment, IHWVariant hwVariant)
        {
            Port newPort;
            PhysicalPort newPPort;

            if ((newPPort = pPortsInCfg.FirstOrDefault(pp => pp.UID == port.UniqueId)) is not null)
            {
                newPPort.Name = port.Name;
                AddPort(newPPort, segment, true);
                newPort = newPPort;
            }
            else
            {
                VirtualPort vp = new VirtualPort() { UID = port.UniqueId, Name = port.Name };
                AddPort(vp, segment);
                newPort = vp;
            }

            if (port.EgressVLANConfiguration != null)
            {
                newPort.Untag = port.EgressVLANConfiguration.EgressUntag;
            }

            TransferVlans(port, newPort, hwVariant);
        }

        /// <summary>
        /// Applies only to physical ports on VLAN-capable variants. Each membership is resolved by
        /// VLAN identifier in the network of the port's current segment, so the port must have been
        /// linked by AddPort. An identifier that is not found adds null. From the ingress settings,
        /// TagOnlyIfUntagged true sets Default to the referenced VLAN and ForceTagging to null, and
        /// false does the reverse. Both are recomputed on every membership with the same result.
        /// </summary>
        private static void TransferVlans(Model.AbstractDataModel.Port port, Port newPort, IHWVariant hwVariant)
        {
            if (!hwVariant.SupportsVLAN || port.VLANMemberships == null || newPort is not PhysicalPort) { return; }

            foreach (VLANMembership vlanMembership in port.VLANMemberships)
            {
                //find correct VLAN in the network the port was just added to
                VLan vlan = newPort.LinkedToSegment.Network.VLans.FirstOrDefault(a => a.Identifier == vlanMembership.Vlan.VLANId);

                newPort.Membership.Add(vlan);
                if (!(port.IngressVLANConfiguration == null))
                {
                    newPort.Default = newPort.LinkedToSegment.Network.VLans.FirstOrDefault(a => a.UID == port.IngressVLANConfiguration.VLANRef && port.IngressVLANConfiguration.TagOnlyIfUntagged);
                    newPort.ForceTagging = newPort.LinkedToSegment.Network.VLans.FirstOrDefault(a => a.UID == port.IngressVLANConfiguration.VLANRef && !port.IngressVLANConfiguration.TagOnlyIfUntagged);
                }
            }
        }

        /// <summary>
        /// Builds one physical port per configured channel, in channel order. The port's UID is the
        /// channel's port reference when it has one, otherwise the channel's own UniqueID. Ports
        /// come from the port dictionary service when it knows the number, and are otherwise
        /// created here and logged.
        /// </summary>
        private List<PhysicalPort> LoadPhysicalPorts(HardwareConfiguration hwConfiguration, IHWVariant hwVariant)
        {
            List<PhysicalPort> pPortsInCfg = new List<PhysicalPort>();
            // UIDs of every port in every segment, used to decide which channels get their channel
            // mode applied.
            var abstractSegments = hwConfiguration.AbstractEthernetConfigurations.SelectMany(x => x.Segments.EmptyIfNull());
            var segmentPorts = abstractSegments.SelectMany(y => y.Ports.EmptyIfNull());
            var segmentPortUIDs = segmentPorts.Select(x => x.UniqueId).ToList();

            foreach (EthChannel ethChannel in hwConfiguration.VectorInterfaceConfigurations.SelectMany(v => v.EthernetConfiguration.EthChannels.EmptyIfNull()))
            {
                string uid;
                if (ethChannel.PortRef != null)
                {
                    uid = ethChannel.PortRef;
                }
                else
                {
                    uid = ethChannel.UniqueID;
                }


                PhysicalPort createPP = mPortDictionaryService.GetPhysicalPort(ethChannel.PhysicalPortNumber);

                if (createPP != null)
                {
                    createPP.UID = uid;

                    // Legacy mode is copied only onto ports that support it. On other ports the
                    // channel's setting is dropped.
                    if (createPP.SupportLegacyMode)
                    {
                        createPP.ActivateLegacyMode = ethChannel.LegacyMode;
                    }

                    // Speed, connector, master/slave and the first auto-negotiation capability are
                    // applied only when the channel is referenced by a port that sits in a
                    // segment.
                    if (segmentPortUIDs.Contains(ethChannel.PortRef))
                    {
                        createPP.ChannelMode.SelectItem(
                         ethChannel.Speed,
                         ethChannel.Connector,
                         ethChannel.MasterSlave,
                         ethChannel.AutoNegotiationCapabilities.FirstOrDefault());
                    }


                }
                else
                {
                    // Ports built here are not taken from the dictionary service, so settings kept
                    // there do not apply to them.
                    createPP = new PhysicalPort(ethChannel.PhysicalPortNumber, hwVariant.SupportsVLAN)
                    {
                        UID = uid
                    };

                    mLoggerService.WriteLine("Port \"" + createPP.Name + "\" without segment -> Configure port in Dictionary");

                }

                //Make configured PPort available
                pPortsInCfg.Add(createPP);
            }
            return pPortsInCfg;
        }

        #endregion LoadConfig

        /// <summary>
        /// Picks what to select before the given model is deleted. A network moves to the next
        /// network, else the previous one, else the selection stays. A segment moves to a sibling,
        /// else follows the network rule for its parent. A port tries next, previous, brother,
        /// sister, then its parent segment.
        /// </summary>
        public void SelectBeforeDelete(ISelectableModel model)
        {
            if (model is Network)
            {
                if (HasNext(model)) { mSelectionService.Select(GetNext(model)); }
                else if (HasPrevious(model)) { mSelectionService.Select(GetPrevious(model)); }
            }
            else if (model is Segment)
            {
                if (model.HasNext()) { mSelectionService.Select(model.GetNext()); }
                else if (model.HasPrevious()) { mSelectionService.Select(model.GetPrevious()); }
                else { SelectBeforeDelete(model.GetParent()); }
            }
            else if (model is Port)
            {
                if (model.HasNext()) { mSelectionService.Select(model.GetNext()); }
                else if (model.HasPrevious()) { mSelectionService.Select(model.GetPrevious()); }
                else if (model.HasBrother()) { mSelectionService.Select(model.GetBrother()); }
                else if (model.HasSister()) { mSelectionService.Select(model.GetSister()); }
                else { mSelectionService.Select(model.GetParent()); }
            }
        }

        /// <summary>
        /// Returns the first selected item that is still part of the layout, meaning a network, a
        /// segment with a network or a port with a segment. Returns null otherwise.
        /// </summary>
        private ISelectableModel GetFirstLayoutItemSelected()
        {
            foreach (ISelectableModel m in mSelectionService.Selection)
            {
                if (m is Network) { return m; }
                if (m is Segment s && s.Network != null) { return m; }
                if (m is Port p && p.LinkedToSegment != null) { return m; }
            }
            return null;
        }

        /// <summary>
        /// With nothing in the layout selected, the first network is chosen. With nothing selected
        /// and no networks, nothing happens.
        /// </summary>
        public void SelectNextModel()
        {
            ISelectableModel selected = GetFirstLayoutItemSelected();
            if (selected != null)
            {
                SelectNextModel(selected);
            }
            else if (Networks.Count() > 0)
            {
                SelectFirst();
            }
        }

        /// <summary>
        /// Depth-first step: a model with children moves to its first child, otherwise LoopFromNext
        /// finds the next item. Does nothing when the selection is empty.
        /// </summary>
        public void SelectNextModel(ISelectableModel model)
        {
            if (mSelectionService.Selection.Count > 0)
            {
                if (model.HasChild())
                {
                    mSelectionService.Select(model.GetChild());
                }
                else
                {
                    LoopFromNext(model);
                }
            }
        }

        /// <summary>
        /// Tries the next sibling, then a brother, then climbs to the parent and repeats from
        /// there. When the climb runs out with nothing left, selection wraps to the first network.
        /// Example: on the last port of the last segment of the last network, the climb passes the
        /// segment and the network, then the first network is selected.
        /// </summary>
        private void LoopFromNext(ISelectableModel model)
        {
            if (HasNext(model))
            {
                mSelectionService.Select(GetNext(model));
            }
            else if (model.HasBrother())
            {
                mSelectionService.Select(model.GetBrother());
            }
            else if (model.HasParent())
            {
                ISelectableModel iparent = model.GetParent();
                LoopFromNext(iparent);
            }
            else if (Networks.Count() > 0)
            {
                SelectFirst();
            }
        }

        private void SelectFirst()
        {
            mSelectionService.Select(Networks.ElementAt(0));
        }

        /// <summary>
        /// Networks are ordered by their position in the layout. The search stops one before the
        /// end, so the last network, or one not in the layout, gives null.
        /// </summary>
        private ISelectableModel GetNext(ISelectableModel model)
        {
            if (model is Network)
            {
                for (int i = 0; i < Networks.Count() - 1; i++)
                {
                    if (Networks.ElementAt(i) == model)
                    {
                        return Networks.ElementAt(i + 1);
                    }
                }
            }
            else
                return model.GetNext();

            return null;
        }

        /// <summary>
        /// Mirrors GetNext. For networks it is true only when the model is found before the last
        /// position.
        /// </summary>
        public bool HasNext(ISelectableModel model)
        {
            if (model is Network)
            {
                for (int i = 0; i < Networks.Count() - 1; i++)
                {
                    if (Networks.ElementAt(i) == model)
                    {
                        return true;
                    }
                }
            }
            else
                return model.HasNext();

            return false;
        }

        /// <summary>
        /// With nothing in the layout selected, the deepest last item is chosen.
        /// </summary>
        public void SelectPreviousModel()
        {
            ISelectableModel selected = GetFirstLayoutItemSelected();
            if (selected != null)
            {
                SelectPreviousModel(selected);
            }
            else if (Networks.Any())
            {
                SelectLast();
            }
        }

        /// <summary>
        /// Selects the last network's last segment's last virtual port. When that segment has no
        /// virtual ports, its last physical port is chosen. When the network has no segments, the
        /// network itself is chosen.
        /// </summary>
        private void SelectLast()
        {
            ISelectableModel iSelection = null;
            if (!Networks.Any()) { return; }

            iSelection = Networks.ElementAt(Networks.Count() - 1);
            ObservableCollection<Segment> segments = Networks.ElementAt(Networks.Count() - 1).Segments;
            if (segments.Any())
            {
                iSelection = segments.ElementAt(segments.Count() - 1);
                Segment s = segments.ElementAt(segments.Count() - 1);
                if (s.VirtualPorts.Count > 0)
                {
                    iSelection = s.VirtualPorts.ElementAt(s.VirtualPorts.Count - 1);
                }
                else if (s.PhysicalPorts.Count > 0)
                {
                    iSelection = s.PhysicalPorts.ElementAt(s.PhysicalPorts.Count - 1);
                }
            }
            mSelectionService.Select(iSelection);
        }

        /// <summary>
        /// Reverse depth-first step: goes to the previous sibling, or else the sister, then
        /// descends through last children to the deepest one. With neither, the parent is selected.
        /// At the very top it wraps to SelectLast. Does nothing when the selection is empty.
        /// </summary>
        public void SelectPreviousModel(ISelectableModel model)
        {
            if (mSelectionService.Selection.Count == 0)
                return;

            if (HasPrevious(model))
            {
                model = GetPrevious(model);
                while (model.HasChild())
                {
                    model = model.GetLastChild();
                }
                mSelectionService.Select(model);
            }
            else if (model.HasSister())
            {
                model = model.GetSister();
                while (model.HasChild())
                {
                    model = model.GetLastChild();
                }
                mSelectionService.Select(model);
            }
            else if (model.HasParent())
            {
                mSelectionService.Select(model.GetParent());
            }
            else
            {
                SelectLast();
            }
        }

        /// <summary>
        /// The loop stops above index 0, so the first network has no previous network.
        /// </summary>
        public bool HasPrevious(ISelectableModel model)
        {
            if (model is Network)
            {
                for (int i = Networks.Count() - 1; i > 0; i--)
                {
                    if (Networks.ElementAt(i) == model)
                    {
                        return true;
                    }
                }
            }
            else
                return model.HasPrevious();
            return false;

        }

        public ISelectableModel GetPrevious(ISelectableModel model)
        {
            if (model is Network)
            {
                for (int i = Networks.Count() - 1; i > 0; i--)
                {
                    if (Networks.ElementAt(i) == model)
                    {
                        return Networks.ElementAt(i - 1);
                    }
                }
            }
            else
                return model.GetPrevious();
            return null;
        }

        #region EventHandler

        /// <summary>
        /// Reloads limits and uplinks only. The layout is not rebuilt on a variant change.
        /// </summary>
        private void MHardwareService_HardwareVariantChanged(object sender, EventArgs e)
        {
            LoadVariant(mHardwareService.HardwareVariant);
        }

        /// <summary>
        /// Rebuilds uplinks and loads the new configuration's layout on top of the current
        /// networks, which are not cleared here.
        /// </summary>
        private void MHardwareService_HardwareConfigurationChanged(object sender, EventArgs e)
        {
            LoadConfiguration(mHardwareService.HardwareConfiguration, mHardwareService.HardwareVariant);
        }

        /// <summary>
        /// Runs on a change to the VLAN collection of any network in the layout and updates
        /// CanAddVLAN on every network at once. It counts every valid VLAN in all networks without
        /// merging equal identifiers. Example: with a limit of 32, 31 valid VLANs allow more and 32
        /// block all networks.
        /// </summary>
        private void OnVLANCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IEnumerable<VLan> foundValidVLANs = Networks.SelectMany(s => s.VLans).Where(v => v.IsValid);
            if (foundValidVLANs.Count() < MaxAvailableVLANs)
            {
                foreach (Network n in Networks) { n.CanAddVLAN = true; }
            }
            else
            {
                foreach (Network n in Networks) { n.CanAddVLAN = false; }
            }
            this.OnPropertyChanged(this, "VLANsCount");
        }

        #endregion EventHandler
    }
}
