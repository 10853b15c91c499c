using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Manager;
using Vector.HardwareConfigurator.ConfigurationInterface.Obsolete;
using Vector.HardwareConfigurator.ConfigurationInterface.Properties;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Factory;
using Vector.HardwareConfigurator.ConfigurationInterface.ViewModel;
using Vector.HardwareConfigurator.Model;
using Vector.HardwareConfigurator.Plugins;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Main
{
    /// <summary>
    /// Builds the program: one instance of each service, factory and view model, joined through the shared
    /// uplink and network collections, the layout and the singletons that the models read.
    /// </summary>
    public class CompositionRoot
    {
        #region Properties

        public ObservableCollection<Uplink> Uplinks { get; } = new ObservableCollection<Uplink>();

        public ObservableCollection<Network> Networks { get; } = new ObservableCollection<Network>();

        public IXlApiService XlApiService { get; }

        public IDialogService DialogService { get; }

        public ILoggerService LoggerService { get; }

        public ISelectionService SelectionService { get; }

        public HardwareService HardwareService { get; }

        public PluginAPIService PluginApiService { get; }

        public TransformerService TransformerService { get; }

        public PersistencyService PersistencyService { get; }

        public LayoutService LayoutService { get; }

        public PanelsViewModel PanelsViewModel { get; }

        /// <summary>
        /// The main view model, once <see cref="CreateMainViewModel"/> has built it.
        /// </summary>
        public MainViewModel MainViewModel { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The services that reach the screen (selection focus, dialogs, the log view) come from the caller.
        /// </summary>
        public CompositionRoot(IXlApiService xlApiService, ISelectionService selectionService, IDialogService dialogService, ILoggerService loggerService)
        {
            XlApiService = xlApiService;
            SelectionService = selectionService;
            DialogService = dialogService;
            LoggerService = loggerService;

            // FilterService builds a FilterPorts, which reads the shared networks: they are registered first.
            CollectionManager.Instance.Networks = Networks;
            FilterServiceProvider.Instance.FilterService = new FilterService(Uplinks);

            HardwareService = new HardwareService(SelectionService);
            PluginApiService = new PluginAPIService();
            TransformerService = new TransformerService();
            PersistencyService = new PersistencyService(TransformerService, xlApiService, PluginApiService);

            var portDictionaryService = new PhysicalPortDictionaryService(HardwareService);
            LayoutService = new LayoutService(HardwareService, dialogService, SelectionService, loggerService, xlApiService, portDictionaryService, Uplinks);
            var dragAndDropService = new DragAndDropService();

            var physicalPortViewModelFactory = new PhysicalPortViewModelFactory(SelectionService, LayoutService, dragAndDropService, xlApiService, dialogService);
            var virtualPortViewModelFactory = new VirtualPortViewModelFactory(SelectionService, LayoutService, dragAndDropService);
            var segmentViewModelFactory = new SegmentViewModelFactory(SelectionService, LayoutService, dragAndDropService, virtualPortViewModelFactory, physicalPortViewModelFactory);
            var networkViewModelFactory = new NetworkViewModelFactory(SelectionService, LayoutService, dragAndDropService, segmentViewModelFactory);
            var uplinkViewModelFactory = new UplinkViewModelFactory(SelectionService);

            var layoutViewModel = new LayoutViewModel(LayoutService, HardwareService, xlApiService, networkViewModelFactory, Networks);
            // The layout service edits the layout the layout view model shows.
            LayoutService.Layout = layoutViewModel.Layout;

            PanelsViewModel = new PanelsViewModel(SelectionService,
                                                  layoutViewModel,
                                                  new SegmentDictionaryViewModel(LayoutService, segmentViewModelFactory, HardwareService),
                                                  new UplinkListViewModel(Uplinks, uplinkViewModelFactory, SelectionService),
                                                  new PortDictionaryViewModel(HardwareService, LayoutService, virtualPortViewModelFactory, physicalPortViewModelFactory, portDictionaryService),
                                                  new PropertyWindowViewModel(SelectionService, LayoutService));
        }

        #endregion

        #region Start

        /// <summary>
        /// Builds <see cref="MainViewModel"/> for a device start and opens the device: for <see cref="StartArguments.StartMode.Device"/>
        /// its configuration is read, for <see cref="StartArguments.StartMode.DeviceWithFile"/> the file is loaded for it.
        /// </summary>
        /// <returns>null when the device is open, else the text that tells why not.</returns>
        public string CreateMainViewModel(StartArguments arguments)
        {
            if (arguments.Mode == StartArguments.StartMode.Device)
            {
                MainViewModel = new MainViewModel(Uplinks, arguments.RemoteHost, arguments.HardwareIndex, arguments.HardwareType, PanelsViewModel,
                                                  SelectionService, HardwareService, LayoutService, DialogService, LoggerService,
                                                  PluginApiService, XlApiService, PersistencyService, TransformerService);
                return MainViewModel.ConnectToDevice(arguments.SerialNumber, arguments.HardwareIndex) ? null : Resources.WrongSerialNumber;
            }

            MainViewModel = new MainViewModel(Uplinks, arguments.RemoteHost, PanelsViewModel,
                                              SelectionService, HardwareService, LayoutService, DialogService, LoggerService,
                                              PluginApiService, XlApiService, PersistencyService, TransformerService);
            if (!MainViewModel.ConnectToDevice(arguments.SerialNumber))
            {
                return Resources.OpenDeviceByFileErrorDeviceNotFound;
            }
            // The file is not on the device yet, so the configuration counts as changed.
            MainViewModel.OpenConfiguration(arguments.FileName, true);
            return null;
        }

        /// <summary>
        /// What the configuration-set dialog maps: per file its full path, the device type and serial number the
        /// file was made for, and the connected devices that can take a configuration. A file that cannot be read
        /// keeps no device type and serial number; the dialog shows it as invalid.
        /// </summary>
        public static List<Tuple<string, string, int, List<Tuple<XL_DEVICE, bool>>>> CreateConfigurationSetMapping(IXlApiService xlApiService, IEnumerable<string> files)
        {
            List<Tuple<XL_DEVICE, bool>> devices = xlApiService.GetAllV3CapableDevices();
            return files.Select(file =>
            {
                var configuration = ReadInterfaceConfiguration(file);
                return Tuple.Create(Path.GetFullPath(file), configuration?.GetType().Name, configuration?.SerialNumber ?? -1, devices);
            }).ToList();
        }

        /// <summary>
        /// The first interface configuration of a configuration file; null when the file cannot be read.
        /// </summary>
        internal static Vector.HardwareConfigurator.Model.AbstractDataModel.VectorInterfaceConfiguration ReadInterfaceConfiguration(string file)
        {
            try
            {
                return Serialization.Deserialize(file, true).VectorInterfaceConfigurations.FirstOrDefault();
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}
