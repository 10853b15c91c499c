/*
 * Builds a Layout of networks, segments and ports from a hardware configuration that comes either
 * from a device buffer or from an XML file. It mirrors Layout.Networks into NetworkViewModels.
 * Each public loader clears the layout, turns its source into a HardwareConfiguration, and hands
 * it to the private LoadConfiguration. That method adds networks to Layout.Networks, and each add
 * raises CollectionChanged, which the virtual handler turns into a view model. Device reads go
 * through the injected API service, which must be pointed at the serial number before its buffer
 * is read. Two helpers list network names without touching the layout.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel;
using Vector.HardwareConfigurator.Model;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Plugins;
using ConfigData = Vector.Networkinterfaces.ConfigData.Device;
using Config = Vector.Networkinterfaces.ConfigData.Device.Config;

namespace Vector.HardwareConfigurator.ConfigurationInterface.ViewModel
{
    public class LayoutViewModelBasic : ViewModelBase
    {
        
        /// <summary>
        /// Used only by ReadGpb.
        /// </summary>
        private readonly IXlApiService mXlApiService;

        private ObservableCollection<NetworkViewModel> mNetworkViewModels = new ObservableCollection<NetworkViewModel>();
        public ObservableCollection<NetworkViewModel> NetworkViewModels
        {
            get { return mNetworkViewModels; }
            set
            {
                Set(ref mNetworkViewModels, value);
            }
        }
        public Layout Layout
        {
            get; private set;
        }

        /// <summary>
        /// Creates its own empty network collection, for callers that do not share one.
        /// </summary>
        public LayoutViewModelBasic(IXlApiService xlApiService)
        {
            mXlApiService = xlApiService;

            var networks = new ObservableCollection<Network>();
            this.Layout = new Layout(networks);
            // Subscribing in the constructor means every later change reaches the virtual handler,
            // including changes from LoadConfiguration. In LayoutViewModel the override runs
            // instead.
            this.Layout.Networks.CollectionChanged += Networks_CollectionChanged;
        }

        public LayoutViewModelBasic(ObservableCollection<Network> networks, IXlApiService xlApiService)
        {
            mXlApiService = xlApiService;

            this.Layout = new Layout(networks);
            this.Layout.Networks.CollectionChanged += Networks_CollectionChanged;
        }


        /// <summary>
        /// Convenience overload that takes the serial number and hardware type from the device.
        /// </summary>
        public void LoadConfiguration(XL_DEVICE device)
        {
            LoadConfiguration(device.SerialNumber, device.HwType);
        }

        /// <summary>
        /// Clear runs first. If reading, parsing or transforming then throws, the exception is
        /// caught and the layout stays empty, with no error reaching the caller.
        /// </summary>
        public void LoadConfiguration(int serialNumber, XL_HWTYPE hwType)
        {
            try
            {
                Clear();

                PluginAPIService pluginAPIService = new PluginAPIService();
                Config config = ReadGpb(serialNumber);
                // The hardware type selects how the parsed device config is mapped onto the
                // abstract configuration.
                HardwareConfiguration hardwareConfiguration = new TransformerService().TransformToAbstractConfiguration(config, hwType);
                LoadConfiguration(hardwareConfiguration);


            }
            catch (Exception)
            {

                //not implemented 
            }
        }

        /// <summary>
        /// Works in two passes. The first pass collects every Ethernet channel of the interface
        /// configurations as a PhysicalPort. The second pass builds a network for each Ethernet
        /// configuration and attaches its segments. A segment port whose UniqueId matches a
        /// collected physical port reuses that port; every other segment port becomes a new
        /// VirtualPort.
        /// </summary>
        private void LoadConfiguration(HardwareConfiguration _hwConfiguration)
        {
            // A null configuration loads nothing, so the layout stays as the caller left it.
            if (_hwConfiguration == null) return;

            IHWVariant variant = null;
            // Only LayoutViewModel has a hardware service. On a plain LayoutViewModelBasic the
            // variant stays null, and every port and network is created without VLAN support.
            if (this is LayoutViewModel)
            {
                variant = ((LayoutViewModel)this).mHardwareService.HardwareVariant;
            }

            List<PhysicalPort> physicalPorts = new List<PhysicalPort>();
            foreach (var configBase in _hwConfiguration.Configurations.EmptyIfNull())
            {
                if (configBase as VectorInterfaceConfiguration != null)
                {
                    VectorInterfaceConfiguration ifConfig = configBase as VectorInterfaceConfiguration;

                    foreach (EthChannel ethConfig in ifConfig.EthernetConfiguration.EthChannels.EmptyIfNull())
                    {
                        // PortRef wins over UniqueID. For example, a channel with PortRef "p1" and
                        // UniqueID "c7" gets UID "p1", so it matches a segment port whose UniqueId
                        // is "p1".
                        string uid = ethConfig.PortRef == null ? ethConfig.UniqueID : ethConfig.PortRef;

                        PhysicalPort port = new PhysicalPort(
                            ethConfig.PhysicalPortNumber,
                            variant != null ? variant.SupportsVLAN : false)
                        { UID = uid };

                        physicalPorts.Add(port);
                    }
                }
            }



            foreach (var configBase in _hwConfiguration.Configurations.EmptyIfNull())
            {
                AbstractEthernetConfiguration networkConfig = configBase as AbstractEthernetConfiguration;

                if (networkConfig != null)
                {
                    String name = networkConfig.NetworkName;

                    // Adding the network raises CollectionChanged at once. Its view model is
                    // therefore created before any segments are linked to it.
                    var Network = new Network(Layout, (variant != null) ? variant.SupportsVLAN : false, name);
                    Layout.Networks.Add(Network);

                    foreach (var segment in networkConfig.Segments.EmptyIfNull())
                    {
                        Item.Model.Segment newSegment = null;

                        // Any segment type other than Switch becomes a DirectLink.
                        if (segment.SegmentType == SegmentEnumType.Switch)
                        {
                            newSegment = new Switch(segment.Name)
                            {
                                SwitchFrameForwardType = segment.SwitchFrameForwardType
                            };

                        }
                        else
                        {
                            newSegment = new DirectLink(segment.Name)
                            {
                                Transparency = segment.LinkTransparency
                            };

                        }

                        // The segment is linked to its network before any ports are added to it.
                        newSegment.LinkToNetwork(Network);

                        foreach (var port in segment.Ports.EmptyIfNull())
                        {
                            Item.Model.Port newPort = null;

                            // Takes the first physical port whose UID equals the segment port's
                            // UniqueId.
                            PhysicalPort phyPort = physicalPorts.FirstOrDefault(pp => pp.UID == port.UniqueId);
                            if (phyPort != null)
                            {
                                //pyhsical port
                                phyPort.Name = port.Name;
                                newSegment.AddPort(phyPort);
                                newPort = phyPort;
                                // Removing the matched port means a second segment port with the
                                // same UniqueId finds no match and becomes a VirtualPort. Each
                                // physical port therefore ends up in at most one segment.
                                physicalPorts.Remove(newPort as PhysicalPort);
                            }
                            else
                            {
                                //virtual port
                                VirtualPort virtuPort = new VirtualPort()
                                {
                                    UID = port.UniqueId,
                                    Name = port.Name
                                };
                                newSegment.AddPort(virtuPort);
                                newPort = virtuPort;
                            }

                           

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emptying Layout.Networks makes the handler's Reset branch drop all network view models.
        /// </summary>
        public void Clear()
        {
            Layout.Networks.Clear();
        }

        // Loads the xml configuration by the given path
        public void LoadConfiguration(string path = null)

        {
            // Clear runs before the extension check. A null path or any extension other than
            // exactly ".xml" leaves an empty layout; Path.GetExtension(null) returns null.
            try
            {
                Clear();

                if (Path.GetExtension(path) == ".xml")
                {
                    var hardwareConfiguration = Serialization.Deserialize(path);

                    Version version;
                    // Validation runs when the file's version string does not parse, or when that
                    // version is not newer than AppVersion. If AppVersion were 1.5, a file at
                    // "1.0" or "abc" would be validated, while one at "2.0" would be loaded
                    // without validation.
                    if (!Version.TryParse(hardwareConfiguration.Version, out version) || !(version > Serialization.AppVersion))
                    {
                        Serialization.Validate(path);
                    }

                    LoadConfiguration(hardwareConfiguration);
                }
            }
            catch (Exception)
            {
                //not implemented 
            }
        }

        /// <summary>
        /// The base handler reacts only to Add and Reset and constructs NetworkViewModel directly.
        /// Move, Remove and Replace leave NetworkViewModels unchanged here.
        /// </summary>
        protected virtual void Networks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (Network item in e.NewItems)
                    {
                        NetworkViewModels.Insert(e.NewStartingIndex, new NetworkViewModel(item));
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    NetworkViewModels.Clear();
                    // Returning here has the same effect as break, since nothing follows the
                    // switch.
                    return;
            }
        }

        /// <summary>
        /// Deserializes without validating and without clearing or changing the layout. There is no
        /// try block, so exceptions reach the caller.
        /// </summary>
        internal List<string> GetNetworksFromConfiguration(string path)
        {
            List<string> networkNames = new List<string>();

            var configuration = Serialization.Deserialize(path);

            foreach (var configBase in configuration.Configurations.EmptyIfNull())
            {
                AbstractEthernetConfiguration networkConfig = configBase as AbstractEthernetConfiguration;
                if (networkConfig != null)
                {
                    networkNames.Add(networkConfig.NetworkName);
                }
            }
            return networkNames;
        }

        /// <summary>
        /// Unlike LoadConfiguration, this method has no try block, so read and transform failures
        /// propagate. The API service is left pointed at this device.
        /// </summary>
        internal List<string> GetNetworksFromDevice(XL_DEVICE device)
        {
            List<string> networkNames = new List<string>();

            Config config = ReadGpb(device.SerialNumber);
            HardwareConfiguration hardwareConfiguration = new TransformerService().TransformToAbstractConfiguration(config, device.HwType);

            foreach (var configBase in hardwareConfiguration.Configurations.EmptyIfNull())
            {
                AbstractEthernetConfiguration networkConfig = configBase as AbstractEthernetConfiguration;

                if (networkConfig != null)
                {
                    networkNames.Add(networkConfig.NetworkName);
                }
            }
            return networkNames;
        }

        /// <summary>
        /// Order matters: SetHwTypeAndIndex selects the device before ReadGpbConfigurationAsBuffer
        /// reads it. The buffer is then parsed into a Config through Config.Parser.
        /// </summary>
        private Config ReadGpb(int serialNumber)
        {
            mXlApiService.SetHwTypeAndIndex(serialNumber);
            var data = mXlApiService.ReadGpbConfigurationAsBuffer();
            return Config.Parser.ParseFrom(data);
        }
    }
}
