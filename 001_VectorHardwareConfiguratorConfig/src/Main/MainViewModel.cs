using ActiproSoftware.Windows.Extensions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Dialog;
using Vector.HardwareConfigurator.ConfigurationInterface.Help;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Properties;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.ViewModel;
using Vector.HardwareConfigurator.Model;
using Vector.HardwareConfigurator.Plugins;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows;
using System.Windows.Media;
using Event = Vector.HardwareConfigurator.ConfigurationInterface.Utils.Event;
using System.Text;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Event;
using System.Reflection;
using System.Xml.Schema;
using System.Xml;
using System.Diagnostics;
using Vector.HardwareConfigurator.Plugins.Util;
using Vector.HardwareConfigurator.XLApi;
using Vector.Networkinterfaces.ConfigData.Device;
using Path = System.IO.Path;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Main
{
    using Model = Vector.HardwareConfigurator.Model.AbstractDataModel;

    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        #region Properties
        /// <summary>
        /// Mode Hardware or Configuration file
        /// </summary>
        public enum DirtyModes
        {
            /// <summary>
            /// kHardware makes the close and command prompts ask about flashing the device, judged
            /// by IsDirtyHardware; kFile makes them ask about saving, judged by IsDirtyFile.
            /// SetDirtyFlag picks the mode: for example, kOpen and kSave select kFile, while kNew
            /// and kReadHardware select kHardware.
            /// </summary>
            kHardware,
            kFile
        }

        /// <summary>
        /// Identifies the command in progress in RunningCommand. Any value other than kNone makes
        /// OnDirtyCfg ignore change events, and SetDirtyFlag uses the value to decide which flags
        /// to clear or set. kOnChange stands for an edit rather than a command.
        /// </summary>
        private enum RibbonCommand
        {
            kReadHardware,
            kWriteHardware,
            kFactoryReset,
            kNew,
            kNewTemplate,
            kOpen,
            kOnChange,
            kSave,
            kSaveAs,
            kNone
        }


        private Vector.HardwareConfigurator.ConfigurationInterface.ViewModel.PanelsViewModel mPanelsViewModel;
        /// <summary>
        /// Panel view model that the navigation commands use to switch the displayed tab and to
        /// preselect a property of the selected item.
        /// </summary>
        public Vector.HardwareConfigurator.ConfigurationInterface.ViewModel.PanelsViewModel PanelsViewModel
        {
            get => mPanelsViewModel;
            set => Set(ref mPanelsViewModel, value);
        }
        private Vector.HardwareConfigurator.Model.AbstractDataModel.HardwareConfiguration mHardwareConfiguration;
        public Vector.HardwareConfigurator.Model.AbstractDataModel.HardwareConfiguration HardwareConfiguration
        {
            set
            {
                // The value is passed on to mHardwareService only when Set reports a change.
                // Assigning an equal value, as MHardwareService_HardwareConfigurationChanged may
                // do with the service's own value, therefore does not push it back.
                if (Set(ref mHardwareConfiguration, value))
                {
                    mHardwareService.HardwareConfiguration = value;
                }
            }
        }

        /// <summary>
        /// Informations about available inner modules for a channel
        /// </summary>
        public ObservableCollection<Item.Model.Uplink> AllUplinks
        {
            // Supplied by the constructor. WriteLayoutInConfiguration,
            // WriteUplinkFilterInConfiguration and FilterMenuItems all enumerate it without a null
            // check.
            get;
            set;
        }

        private IHWVariant mHardwareVariant;
        /// <summary>
        /// Handling for Hardware with different revision
        /// </summary>
        public IHWVariant HardwareVariant
        {
            get => mHardwareVariant;

            private set {
                // A new variant invalidates the current state, so the watcher is stopped and the
                // layout cleared before the service receives the variant. Nothing here restarts
                // watching; that happens at the next StartWatching, for example from
                // ReadTheHardwareConfiguration or ConnectToDevice. An unchanged value returns
                // early, which also ends the round trip through
                // MHardwareService_HardwareVariantChanged.
                if (!Set(ref mHardwareVariant, value))
                {
                    return;
                }

                StopWatching();
                Reset();

                mHardwareService.HardwareVariant = value;
                // SupportVLAN is derived from the variant, so bindings to it are told to read it
                // again.
                RaisePropertyChanged("SupportVLAN");
            }
        }

        private string mRemoteInfo;

        public bool mAllowFlashing = true;
        /// <summary>
        /// Define if the Flashing button is enable or disable
        /// </summary>
        public bool AllowFlashing
        {
            get
            {
                return mAllowFlashing;
            }

            set
            {
                Set(ref mAllowFlashing, value);
                // IsDirtyHardware's getter combines its own flag with this value, so the view is
                // told to re-read it as well. While flashing is disallowed, the hardware is never
                // reported as dirty and no flash prompt appears.
                RaisePropertyChanged("IsDirtyHardware");
            }
        }

        /// <summary>
        /// This represent the status used in About Message Box
        /// </summary>
        public string HardwareConnectionStatus { get; set; } = "Not connected";

        /// <summary>
        /// Holds the device type as text. XlHwTypeUndefined is the state before any device is
        /// known, and StartWatching does not start while the name maps to it.
        /// </summary>
        private string mHardwareConnected = XL_HWTYPE.XlHwTypeUndefined.ToString();
        /// <summary>
        /// Id of the connected Vector Ethernet Device
        /// </summary>
        public string HardwareConnected
        {
            get
            {
                return mHardwareConnected;
            }
            set
            {
                Set(ref mHardwareConnected, value);
                RaisePropertyChanged("ApplicationName");

                // Order matters here. HwType is derived from the name first, because AllowFlashing
                // then queries the device by that type with index -1. After that,
                // GetHardwareInfoFromPlugIn looks up the plugin type and variant for the same
                // name.
                mXlApiService.HwType = mXlApiService.ToHwTypeNum(value);
                AllowFlashing = mXlApiService.IsDeviceConnected(mXlApiService.HwType, -1);
                GetHardwareInfoFromPlugIn();
            }
        }

        private int mHardwareIndex = -1;
        /// <summary>
        /// Index of the connected Vector Ethernet Device
        /// </summary>
        public int HardwareIndex
        {
            get
            {
                return mHardwareIndex;
            }
            set
            {
                // The index reaches mXlApiService.DevIndex only on a real change. A value of -1
                // means no device is selected and keeps StartWatching from starting.
                if (!Set(ref mHardwareIndex, value))
                {
                    return;
                }

                mXlApiService.DevIndex = value;
            }
        }

        private int mSerialNumber = -1;
        /// <summary>
        /// Serial Number of the connected Vector Ethernet Device
        /// </summary>
        public int SerialNumber
        {
            get
            {
                return mSerialNumber;
            }
            set
            {
                // -1 marks an unknown serial number, which ApplicationName leaves out.
                // GetHardwareInfoFromPlugIn sets -1 when the device is not found.
                Set(ref mSerialNumber, value);
                RaisePropertyChanged("ApplicationName");
            }
        }


        /// <summary>
        /// Services passed in by the constructor and kept for the object's lifetime. Device access
        /// goes through mXlApiService, device persistence through mPersistencyService, and
        /// conversion to and from GPB through mTransformerService.
        /// </summary>
        private readonly ISelectionService mSelectionService;
        private readonly IHardwareService mHardwareService;
        private readonly ILayoutService mLayoutService;
        private readonly IDialogService mDialogService;
        private readonly ILoggerService mLoggerService;
        private readonly IPluginApiService mPluginApiService;
        private readonly IXlApiService mXlApiService;
        private readonly IPersistencyService mPersistencyService;
        private readonly ITransformerService mTransformerService;
        /// <summary>
        /// The current watcher thread. StartWatching replaces it with a fresh Thread each time it
        /// starts watching, and StopWatching waits on whichever instance is stored here.
        /// </summary>
        private Thread watchConnectionToDevice;


        /// <summary>
        /// Full path of the open file, or empty when the configuration came from the device, a
        /// template or New. Save treats empty as the cue to fall back to SaveAs.
        /// </summary>
        private string mConfigName = "";
        /// <summary>
        /// Name of the Xml file
        /// </summary>
        public string ConfigName
        {
            get
            {
                return mConfigName;
            }
            private set
            {
                Set(ref mConfigName, value);
                RaisePropertyChanged("ApplicationName");
            }
        }

        /// <summary>
        /// Busy flag for the template list. UpdateTemplateAndLastUsedAsync sets it only while the
        /// list is still empty and clears it when the scan finishes.
        /// </summary>
        private bool mIsUpdatingTemplate;
        /// <summary>
        /// Updating Flag of template items
        /// </summary>
        public bool IsUpdatingTemplate
        {
            get
            {
                return mIsUpdatingTemplate;
            }
            set
            {
                Set(ref mIsUpdatingTemplate, value);
            }
        }

        /// <summary>
        /// Get if VLAN is supported
        /// </summary>
        public bool SupportVLAN
        {
            get
            {
                // Without a known variant, VLAN support is assumed, so VLAN editing stays
                // available until a plugin variant says otherwise.
                return HardwareVariant?.SupportsVLAN ?? true;
            }
        }

        /// <summary>
        /// Busy flag for the last used list. It is cleared at once when no device is connected,
        /// because the list is then not read.
        /// </summary>
        private bool mIsUpdatingLastUsed;
        /// <summary>
        /// Updating Flag of last used items
        /// </summary>
        public bool IsUpdatingLastUsed
        {
            get
            {
                return mIsUpdatingLastUsed;
            }
            set
            {
                Set(ref mIsUpdatingLastUsed, value);
            }
        }

        /// <summary>
        /// Each tuple holds the title, the description and the full path, as built by
        /// GetTemplateItems. NewConfigurationTemplate reads the path from Item3.
        /// </summary>
        private ObservableCollection<Tuple<string, string, string>> mTemplateMenuItemsAsTuple = new ObservableCollection<Tuple<string, string, string>>();
        /// <summary>
        /// List of template items
        /// </summary>
        public ObservableCollection<Tuple<string, string, string>> TemplateMenuItemsAsTuple
        {
            get
            {
                return mTemplateMenuItemsAsTuple;
            }
            set
            {
                Set(ref mTemplateMenuItemsAsTuple, value);
            }
        }

        /// <summary>
        /// Each tuple holds the title and the full path, as built by GetLastUsedItems.
        /// OpenLastUsedCommand opens Item2.
        /// </summary>
        private ObservableCollection<Tuple<string, string>> mLastUsedItems = new ObservableCollection<Tuple<string, string>>();
        /// <summary>
        /// List of last used items
        /// </summary>
        public ObservableCollection<Tuple<string, string>> LastUsedItems
        {
            get
            {
                return mLastUsedItems;
            }
            set
            {
                Set(ref mLastUsedItems, value);
            }
        }

        /// <summary>
        /// Selects which dirty flag counts as unsaved work in CheckBeforeLosingChanges and
        /// InitCheckBeforeLosingChanges. SetDirtyFlag and OpenHardwareConfigFromFile are the ones
        /// that change it.
        /// </summary>
        private DirtyModes mDirtyMode;
        /// <summary>
        /// Dirty mode
        /// </summary>
        public DirtyModes DirtyMode
        {
            get
            {
                return mDirtyMode;
            }

            set
            {
                Set(ref mDirtyMode, value);
            }
        }

        private bool mIsDirtyFile;
        /// <summary>
        /// Dirty flag for file
        /// </summary>
        public bool IsDirtyFile
        {
            get
            {
                return mIsDirtyFile;
            }

            private set
            {
                Set(ref mIsDirtyFile, value);
                // ApplicationName appends " *" while the file is dirty, so the title is refreshed
                // on every assignment, even one that leaves the value unchanged.
                RaisePropertyChanged("ApplicationName");
            }
        }

        private bool mIsDirtyHardware;
        /// <summary>
        /// Dirty flag for hardware
        /// </summary>
        public bool IsDirtyHardware
        {
            get
            {
                // Reports hardware changes only while flashing is allowed. The stored flag keeps
                // its value, so allowing flashing again brings back a pending dirty state.
                return mIsDirtyHardware && mAllowFlashing;
            }

            private set
            {
                Set(ref mIsDirtyHardware, value);
                RaisePropertyChanged("ApplicationName");
            }
        }

        /// <summary>
        /// ApplicationName
        /// </summary>
        public string ApplicationName
        {
            get
            {
                // Built from up to four parts: the remote prefix when mRemoteInfo is set, the
                // device type name, the serial number padded to six digits, and the file name with
                // " *" while it is dirty. Example: device name X, serial 1234, ConfigName
                // C:\cfg\a.xml and a dirty file give "X S/N 001234 - a.xml * - " followed by the
                // fixed suffix. A serial of -1 with an empty ConfigName leaves only "X - " and the
                // suffix.
                return
                    (string.IsNullOrEmpty(mRemoteInfo) ? string.Empty : ("Connected remotely via " + mRemoteInfo + " - ")) +
                    HardwareConnected +
                    (SerialNumber != -1 ? string.Format(" S/N {0:d6}", SerialNumber) : "") +
                    (ConfigName != "" ? (" - " + System.IO.Path.GetFileName(ConfigName) +
                    (IsDirtyFile ? " *" : "")) : "") +
                    " - Vector Ethernet Device Configuration";
            }
        }

        #endregion

        #region constructor
        public MainViewModel(ObservableCollection<Item.Model.Uplink> uplinks, string remoteInfo, int hardwareIndex, string hardwareConnected, PanelsViewModel panelsViewModel,
            ISelectionService selectionService, IHardwareService hardwareService, ILayoutService layoutService, IDialogService dialogservice,
            ILoggerService loggerService, IPluginApiService pluginApiService, IXlApiService xLApiService, IPersistencyService persistencyService, ITransformerService transformerService)
            : this(uplinks, remoteInfo, panelsViewModel, selectionService, hardwareService, layoutService, dialogservice, loggerService, pluginApiService, xLApiService, persistencyService, transformerService)
        {
            // HardwareIndex is assigned before HardwareConnected, so DevIndex already holds the
            // index when the HardwareConnected setter queries the device and loads the variant.
            // ReadTheHardwareConfiguration then starts watching, which needs both values, and
            // loads the device's configuration.
            HardwareIndex = hardwareIndex;
            HardwareConnected = hardwareConnected;
            ReadTheHardwareConfiguration();
        }

        public MainViewModel(ObservableCollection<Item.Model.Uplink> uplinks, string remoteInfo, PanelsViewModel panelsViewModel, ISelectionService selectionService,
            IHardwareService hardwareService, ILayoutService layoutService, IDialogService dialogservice, ILoggerService loggerService,
            IPluginApiService pluginApiService, IXlApiService xLApiService, IPersistencyService persistencyService, ITransformerService transformerService)
        {
            // Builds the view model without a device. HardwareIndex stays -1 and HardwareConnected
            // stays undefined until ConnectToDevice or the hardware service events set them, so no
            // watching starts before then.
            AllUplinks = uplinks;

            mRemoteInfo = remoteInfo;

            PanelsViewModel = panelsViewModel;
            mSelectionService = selectionService;
            mHardwareService = hardwareService;
            mLayoutService = layoutService;
            mDialogService = dialogservice;
            mLoggerService = loggerService;

            mPluginApiService = pluginApiService;
            mXlApiService = xLApiService;
            mPersistencyService = persistencyService;
            mTransformerService = transformerService;

            // These subscriptions keep this view model in step with values changed elsewhere
            // through mHardwareService. The handlers assign the matching properties, whose Set
            // checks turn an unchanged value into a no-op.
            mHardwareService.HardwareIndexChanged += MHardwareService_HardwareIndexChanged;
            mHardwareService.HardwareVariantChanged += MHardwareService_HardwareVariantChanged;
            mHardwareService.HardwareConfigurationChanged += MHardwareService_HardwareConfigurationChanged;

            // Edits raise DirtyEvent, and OnDirtyCfg turns them into dirty flags unless a command
            // is running.
            InternEventManager.Instance.DirtyEvent += OnDirtyCfg;

            // The thread is created here but only started by StartWatching. A .NET Thread object
            // can be started only once, so StartWatching starts a new one after the loop has ended.
            watchConnectionToDevice = new Thread(WatchConnectionToDevice);
        }
        #endregion

        #region watching
        /// <summary>
        /// Start watching is the device is connected
        /// </summary>
        public void StartWatching()
        {
            // Watching starts only while no watcher runs, and only when an index and a known device
            // type have been set. A MainViewModel built without a device therefore never watches.
            if (!watchConnectionToDevice.IsAlive)
            {
                if (HardwareIndex != -1)
                {
                    if (mXlApiService.ToHwTypeNum(HardwareConnected) != XL_HWTYPE.XlHwTypeUndefined)
                    {
                        mLoggerService.WriteLine("Start watching connection to device");
                        // The flag is set before the new thread starts because the loop tests it
                        // first. A false value left behind by an earlier StopWatching would
                        // otherwise end the new thread at once.
                        mDoWatchConnectionToDevice = true;
                        watchConnectionToDevice = new Thread(WatchConnectionToDevice);
                        watchConnectionToDevice.Start();
                    }
                }
            }
        }

        internal void StopWatching()
        {
            // Clearing the flag first lets a sleeping watcher leave its loop after it wakes. The
            // 1001 ms join covers one full 1000 ms sleep; if the thread is still running after
            // that, the method returns anyway.
            mDoWatchConnectionToDevice = false;

            if (watchConnectionToDevice.IsAlive)
            {
                watchConnectionToDevice.Join(1001);
            }
        }

        private bool mDoWatchConnectionToDevice = true;
        /// <summary>
        /// Watch if the device is still connected
        /// </summary>
        private void WatchConnectionToDevice()
        {
            while (mDoWatchConnectionToDevice && watchConnectionToDevice.IsAlive)
            {
                Thread.Sleep(1000);

                // The flag is tested again after the sleep, so a StopWatching during the sleep
                // ends the loop without another device query.
                if (mDoWatchConnectionToDevice)
                {
                    // The check and its reaction run on the UI thread through the dispatcher,
                    // because they may show dialogs and shut the application down. Invoke blocks
                    // the watcher thread until that work is done.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        if (!mXlApiService.IsDeviceConnected())
                        {
                            // Cleared before the prompt so the loop ends after this pass. The user
                            // gets one chance to keep changes through
                            // CheckBeforeLosingChangesOnConnectionLost, and the application shuts
                            // down whatever the answer.
                            mDoWatchConnectionToDevice = false;

                            CheckBeforeLosingChangesOnConnectionLost();
                            Application.Current.Shutdown();
                        }
                    }));
                }
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Holds a value other than kNone while a command is changing the configuration.
        /// InitCheckBeforeLosingChanges sets it, and either SetDirtyFlag or the command's own
        /// cleanup resets it to kNone.
        /// </summary>
        private RibbonCommand RunningCommand = RibbonCommand.kNone;
        /// <summary>
        /// AskBeforeClosingCommand
        /// </summary>
        private RelayCommand<CancelEventArgs> mAskBeforeClosingCommand;
        /// <summary>
        /// Each command is created on first access and cached in its backing field, so every
        /// binding gets the same instance. This one takes the window's closing CancelEventArgs and
        /// cancels it when the user backs out of the save or flash prompt.
        /// </summary>
        public RelayCommand<CancelEventArgs> AskBeforeClosingCommand
        {
            get
            {
                return mAskBeforeClosingCommand
                    ?? (mAskBeforeClosingCommand = new RelayCommand<CancelEventArgs>(AskBeforeClosing));
            }
        }
        /// <summary>
        /// SaveCommand
        /// </summary>
        private RelayCommand mSaveCommand;
        /// <summary>
        /// Save's bool result is dropped here; the result is used only by CheckBeforeLosingChanges.
        /// </summary>
        public RelayCommand SaveCommand
        {
            get
            {
                return mSaveCommand
                    ?? (mSaveCommand = new RelayCommand(() =>
                    {
                        Save();
                    }));
            }
        }
        /// <summary>
        /// SaveAsCommand
        /// </summary>
        private RelayCommand mSaveAsCommand;
        public RelayCommand SaveAsCommand
        {
            get
            {
                return mSaveAsCommand
                    ?? (mSaveAsCommand = new RelayCommand(() =>
                    {
                        SaveAs();
                    }));
            }
        }
        /// <summary>
        /// ReadHardwareConfigurationCommand
        /// </summary>
        private RelayCommand mReadHardwareConfigurationCommand;
        public RelayCommand ReadHardwareConfigurationCommand
        {
            get
            {
                return mReadHardwareConfigurationCommand
                    ?? (mReadHardwareConfigurationCommand = new RelayCommand(ReadTheHardwareConfiguration));
            }
        }
        /// <summary>
        /// WriteHardwareConfigurationCommand
        /// </summary>
        private RelayCommand mWriteHardwareConfigurationCommand;
        public RelayCommand WriteHardwareConfigurationCommand
        {
            get
            {
                return mWriteHardwareConfigurationCommand
                    ?? (mWriteHardwareConfigurationCommand = new RelayCommand(WriteTheHardwareConfiguration));
            }
        }
        /// <summary>
        /// NewConfigurationCommand
        /// </summary>
        private RelayCommand mNewConfigurationCommand;
        public RelayCommand NewConfigurationCommand
        {
            get
            {
                return mNewConfigurationCommand
                    ?? (mNewConfigurationCommand = new RelayCommand(NewConfiguration));
            }
        }
        /// <summary>
        /// NewTemplateCommand
        /// </summary>
        private RelayCommand<Tuple<string, string, string>> mNewTemplateCommand;
        public RelayCommand<Tuple<string, string, string>> NewTemplateCommand
        {
            get
            {
                return mNewTemplateCommand
                    ?? (mNewTemplateCommand = new RelayCommand<Tuple<string, string, string>>(NewConfigurationTemplate));
            }
        }
        /// <summary>
        /// OpenLastUsedCommand
        /// </summary>
        private RelayCommand<Tuple<string, string>> mOpenLastUsedCommand;
        public RelayCommand<Tuple<string, string>> OpenLastUsedCommand
        {
            get
            {
                return mOpenLastUsedCommand
                    ?? (mOpenLastUsedCommand = new RelayCommand<Tuple<string, string>>((path) =>
                    {
                        // The parameter is a LastUsedItems tuple. Item2 holds the full path, so
                        // OpenConfiguration opens the file without showing the file dialog.
                        OpenConfiguration(path.Item2);
                    }));
            }
        }
        /// <summary>
        /// OpenConfigurationCommand
        /// </summary>
        private RelayCommand mOpenConfigurationCommand;

        public RelayCommand OpenConfigurationCommand
        {
            get
            {
                return mOpenConfigurationCommand
                    ?? (mOpenConfigurationCommand = new RelayCommand(() =>
                    {
                        OpenConfiguration();
                    }));
            }
        }
        /// <summary>
        /// FactoryResetCommand
        /// </summary>
        private RelayCommand mFactoryResetCommand;

        public RelayCommand FactoryResetCommand
        {
            get
            {
                return mFactoryResetCommand
                    ?? (mFactoryResetCommand = new RelayCommand(FactoryReset));
            }
        }
        /// <summary>
        /// OpenVersionCommand
        /// </summary>
        private RelayCommand mOpenVersionCommand;
        public RelayCommand OpenVersionCommand
        {
            get
            {
                return mOpenVersionCommand
                    ?? (mOpenVersionCommand = new RelayCommand(OpenVersion));
            }
        }
        /// <summary>
        /// OpenHelpCommand
        /// </summary>
        private RelayCommand mOpenHelpCommand;
        public RelayCommand OpenHelpCommand
        {
            get
            {
                return mOpenHelpCommand
                    ?? (mOpenHelpCommand = new RelayCommand(() => { HelpReference.ShowHelp(HelpReference.URL.Main); }));
            }
        }
        /// <summary>
        /// OpenNetworkVlanCommand
        /// </summary>
        private RelayCommand<Item.Model.Network> mOpenNetworkVlanCommand;
        public RelayCommand<Item.Model.Network> OpenNetworkVlanCommand
        {
            get
            {
                return mOpenNetworkVlanCommand
                    ?? (mOpenNetworkVlanCommand = new RelayCommand<Item.Model.Network>((network) =>
                    {
                        // Switches to the layout tab before selecting the network, then asks the
                        // property panel to focus the network's property named VLAN. The port and
                        // uplink commands below follow the same steps with Membership and Filter.
                        PanelsViewModel.DisplayedTab = Item.Common.TabType.LAYOUT;
                        mSelectionService.Select(network);
                        PanelsViewModel.AutoSelectProperty(new Tuple<ISelectableModel, string>(network, "VLAN"));
                    }));
            }
        }
        /// <summary>
        /// OpenPortVlanCommand
        /// </summary>
        private RelayCommand<Item.Model.Port> mOpenPortVlanCommand;
        public RelayCommand<Item.Model.Port> OpenPortVlanCommand
        {
            get
            {
                return mOpenPortVlanCommand
                    ?? (mOpenPortVlanCommand = new RelayCommand<Item.Model.Port>((port) =>
                    {
                        PanelsViewModel.DisplayedTab = Item.Common.TabType.LAYOUT;
                        mSelectionService.Select(port);
                        PanelsViewModel.AutoSelectProperty(new Tuple<ISelectableModel, string>(port, "Membership"));
                    }));
            }
        }
        /// <summary>
        /// OpenFilterCommand
        /// </summary>
        private RelayCommand<Item.Model.Uplink> mOpenFilterCommand;
        public RelayCommand<Item.Model.Uplink> OpenFilterCommand
        {
            get
            {
                return mOpenFilterCommand
                    ?? (mOpenFilterCommand = new RelayCommand<Item.Model.Uplink>((uplink) =>
                    {
                        // Uplink filters are edited on the uplink tab, so this command switches
                        // there instead of to the layout tab.
                        PanelsViewModel.DisplayedTab = Item.Common.TabType.UPLINK;
                        mSelectionService.Select(uplink);
                        PanelsViewModel.AutoSelectProperty(new Tuple<ISelectableModel, string>(uplink, "Filter"));
                    }));
            }
        }

        /// <summary>
        /// UpdateTemplateAndLastUsedCommand
        /// </summary>
        private RelayCommand mUpdateTemplateAndLastUsedCommand;
        /// <summary>
        /// Wraps an async void method. The command returns at its first await, and the two lists
        /// fill in later.
        /// </summary>
        public RelayCommand UpdateTemplateAndLastUsedCommand
        {
            get
            {
                return mUpdateTemplateAndLastUsedCommand
                    ?? (mUpdateTemplateAndLastUsedCommand = new RelayCommand(UpdateTemplateAndLastUsedAsync));
            }
        }
        #endregion

        #region Menu
        /// <summary>
        /// Get a list of VLAN menu item
        /// </summary>
        public IEnumerable<Control> VlanMenuItems
        {
            get
            {
                // A new set of controls is built on every read from the current networks, so the
                // menu reflects the layout at the moment it is requested. The first label is a
                // non-clickable section header.
                List<Control> vlanMenuItems = new List<Control>
                {
                    new Label
                    {
                        Content = Resources.ShortcutVlanNetworkDefinition,
                        IsHitTestVisible = false,
                        FontStyle = FontStyles.Italic,
                        Foreground = Brushes.Gray,
                        HorizontalAlignment = HorizontalAlignment.Center
                    }
                };

                // The count taken before the loop shows whether any network added an entry; if
                // none did, a greyed placeholder is added. For example, with no networks the
                // section holds only the header and the ShortcutVlanEmpty label.
                int count = vlanMenuItems.Count;

                foreach (Item.Model.Network network in mLayoutService.Networks)
                {
                    // Each entry is tagged with its network and opens that network's VLAN
                    // definition through OpenNetworkVlanCommand.
                    vlanMenuItems.Add(new MenuItem
                    {
                        Header = new System.Windows.Controls.Primitives.BulletDecorator
                        {
                            Bullet = new Ellipse { Height = 5, Width = 5, Fill = Brushes.Black, Margin = new Thickness(0, 0, 0, 0) },
                            Child = new TextBlock { Text = network.Name, Margin = new Thickness(5, 0, 0, 0) }
                        },
                        Tag = network,
                        Command = OpenNetworkVlanCommand,
                        CommandParameter = network
                    });
                }

                if (count == vlanMenuItems.Count)
                {
                    vlanMenuItems.Add(new Label
                    {
                        Content = Resources.ShortcutVlanEmpty,
                        IsHitTestVisible = false,
                        FontStyle = FontStyles.Italic,
                        Foreground = Brushes.Gray,
                        HorizontalAlignment = HorizontalAlignment.Center
                    });
                }

                vlanMenuItems.Add(new Separator { Margin = new Thickness(5, 0, 5, 0) });

                vlanMenuItems.Add(new Label
                {
                    Content = Resources.ShortcutVlanPortAssignment,
                    IsHitTestVisible = false,
                    FontStyle = FontStyles.Italic,
                    Foreground = Brushes.Gray,
                    HorizontalAlignment = HorizontalAlignment.Center
                });

                // Second section: for each network, a disabled header item followed by one item
                // per physical port of its switches. The same count check adds a placeholder when
                // no network has such a port.
                count = vlanMenuItems.Count;

                foreach (Item.Model.Network network in mLayoutService.Networks)
                {
                    // Only physical ports on the network's switches are listed. Other port kinds,
                    // and ports of other segment types, are left out.
                    var ports = network.Switchs.SelectMany(s => s.Ports).OfType<Item.Model.PhysicalPort>().ToList();
                    if (ports.Any() && network.Switchs.Any())
                    {
                        vlanMenuItems.Add(new MenuItem
                        {
                            Header = network.Name,
                            IsEnabled = false,
                            Command = OpenNetworkVlanCommand,
                            CommandParameter = network
                        });

                        // Port entries stay disabled while the network has no valid VLAN, so
                        // membership can be chosen only once the network defines at least one.
                        vlanMenuItems.AddRange(ports.Select(port => new MenuItem
                        {
                            Header = new System.Windows.Controls.Primitives.BulletDecorator
                            {
                                Bullet = new Ellipse { Height = 5, Width = 5, Fill = Brushes.Black, Margin = new Thickness(5, 0, 0, 0) },
                                Child = new TextBlock { Text = port.Name, Margin = new Thickness(10, 0, 0, 0) }
                            },
                            Command = OpenPortVlanCommand,
                            CommandParameter = port,
                            IsEnabled = network.VLansValid.Count > 0
                        }));

                    }
                }

                if (count == vlanMenuItems.Count)
                {
                    vlanMenuItems.Add(new Label
                    {
                        Content = Resources.ShortcutVlanEmpty,
                        IsHitTestVisible = false,
                        FontStyle = FontStyles.Italic,
                        Foreground = Brushes.Gray,
                        HorizontalAlignment = HorizontalAlignment.Center
                    });
                }

                return vlanMenuItems;
            }
        }

        /// <summary>
        /// Get a list of Filter menu item
        /// </summary>
        public IEnumerable<MenuItem> FilterMenuItems => AllUplinks.Select(uplink => new MenuItem
        {
            Header = uplink.Name,
            Command = OpenFilterCommand,
            CommandParameter = uplink
        }).ToList();

        /// <summary>
        /// Update the list of template item and last used item
        /// </summary>
        private async void UpdateTemplateAndLastUsedAsync()
        {
            // Busy flags are raised only for empty lists, so a refresh keeps showing the previous
            // entries instead of a busy state.
            if (!TemplateMenuItemsAsTuple.Any())
            {
                IsUpdatingTemplate = true;
            }

            if (!LastUsedItems.Any())
            {
                IsUpdatingLastUsed = true;
            }

            // Template files are scanned on a thread pool thread. The last used list is read only
            // while a device is connected; otherwise its busy flag is cleared at once and the old
            // entries remain.
            Task<IEnumerable<Tuple<string, string, string>>> templateTask = Task.Run(() => GetTemplateItems());
            Task<IEnumerable<Tuple<string, string>>> lastUsedTask = null;

            List<Task> allTasks = new List<Task>
            {
                templateTask
            };

            if (mXlApiService.IsDeviceConnected())
            {
                lastUsedTask = Task.Run(() => GetLastUsedItems());
                allTasks.Add(lastUsedTask);
            }
            else
            {
                IsUpdatingLastUsed = false;
            }

            // Results are applied in completion order, each after an await that resumes on the
            // caller's context. Each finished task is removed from the list, so the loop runs once
            // per started task.
            while (allTasks.Any())
            {
                var completedTask = await Task.WhenAny(allTasks);

                if (completedTask == templateTask)
                {
                    TemplateMenuItemsAsTuple.Clear();
                    // Result does not block here, because WhenAny has just returned this task as
                    // completed.
                    TemplateMenuItemsAsTuple.AddRange(templateTask.Result);
                    IsUpdatingTemplate = false;
                }
                else if (lastUsedTask != null && completedTask == lastUsedTask)
                {
                    LastUsedItems.Clear();
                    LastUsedItems.AddRange(lastUsedTask.Result);
                    IsUpdatingLastUsed = false;
                }

                allTasks.Remove(completedTask);
            }
        }

        /// <summary>
        /// Deserializes the file and compares the hardware type named by the runtime type of its
        /// first interface configuration with the connected device type. The model is handed back
        /// through cfg so callers can read the title and description. A file without an interface
        /// configuration makes First throw, as does a load failure; the callers catch and log
        /// these.
        /// </summary>
        private bool IsConfigurationValidForCurrentHardware(string fullPath, out Model.HardwareConfiguration cfg)
        {
            cfg = Serialization.Deserialize(fullPath, true);
            Model.VectorInterfaceConfiguration hwInCfg = cfg.VectorInterfaceConfigurations.First();
            var hwInCfgHwType = mXlApiService.ToHwTypeNum(hwInCfg.GetType().Name);
            return hwInCfgHwType == mXlApiService.ToHwTypeNum(HardwareConnected);
        }

        /// <summary>
        /// Templates folder beside the executing assembly's file, joined with a backslash: an
        /// assembly in C:\App gives C:\App\Templates.
        /// </summary>
        private string TemplatesPath => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Templates";

        private IEnumerable<Tuple<string, string, string>> GetTemplateItems()
        {
            List<Tuple<string, string, string>> templateMenuItems = new List<Tuple<string, string, string>>();

            // A missing folder gives an empty list rather than an error.
            if (!Directory.Exists(TemplatesPath))
            {
                return templateMenuItems;
            }

            foreach (var fileName in Directory.GetFiles(TemplatesPath))
            {
                // Each file has its own try, so an unreadable file is skipped and logged while the
                // rest are still offered. The log call goes through the dispatcher because this
                // method runs on a worker thread.
                try
                {
                    if (IsConfigurationValidForCurrentHardware(fileName, out Model.HardwareConfiguration cfg))
                    {
                        // An empty title falls back to the file name; for example, a template
                        // stored as base.xml without a Title is listed as base.xml.
                        templateMenuItems.Add(new Tuple<string, string, string>(string.IsNullOrEmpty(cfg.Title) ? Path.GetFileName(fileName) : cfg.Title, cfg.Description, fileName));
                    }
                }
                catch(Exception e)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        mLoggerService.WriteLine("Error load Template :" + TemplatesPath + " - " + e.Message);
                    }));
                }
            }
            return templateMenuItems;
        }

        private IEnumerable<Tuple<string, string>> GetLastUsedItems()
        {
            string lastUsedPath = "";
            List<Tuple<string, string>> lastUsedMenuItems = new List<Tuple<string, string>>();
            try
            {
                // Only the first five recent entries are examined, and entries for another
                // hardware type are skipped, so fewer than five may appear. One try wraps the
                // whole loop, so the first failing entry ends the scan and the entries found
                // before it are returned. lastUsedPath names the failing entry in the log.
                foreach (var recentPath in mPersistencyService.CurrentDeviceRecentXMLConfigs().Take(5))
                {
                    lastUsedPath = recentPath;

                    if (IsConfigurationValidForCurrentHardware(lastUsedPath, out Model.HardwareConfiguration cfg))
                    {
                        lastUsedMenuItems.Add(new Tuple<string, string>(cfg.Title == null || cfg.Title == "" ? Path.GetFileName(lastUsedPath) : cfg.Title, lastUsedPath));
                    }
                }
            }
            catch (Exception e)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    mLoggerService.WriteLine("Error load last used : " + lastUsedPath + " - " + e.Message);
                }));
            }
            return lastUsedMenuItems;
        }
        #endregion


        #region Save/Read
        private (bool hasError, string errorMsg) CheckBeforeFlashing()
        {
            // Flashing is refused while any segment lacks a physical port. The message lists all
            // such segment names joined by commas, such as Seg1, Seg2. Aggregate needs a non-empty
            // sequence, which the Any check guarantees.
            var emptySegments = mLayoutService.Segments.Where(s => !s.PhysicalPorts.Any()).ToList();
            if (emptySegments.Any())
            {
                return (true, STRResourceManager.Instance.GetString(Resources.FlashErrorSegmentWithoutPort, emptySegments.Select(s => s.Name).Aggregate((a, b) => a + ", " + b)));
            }

            return (false, string.Empty);
        }

        private bool CheckBeforeLosingChanges()
        {
            // Only the flag that matches DirtyMode is considered, so unsaved file edits in
            // hardware mode, or unflashed changes in file mode, do not prompt. Returns true when
            // the caller may go on.
            if ((DirtyMode == DirtyModes.kFile) && IsDirtyFile)
            {
                // Both No and closing the dialog (Cancel) are possible results. Cancel, or a save
                // that does not happen, returns false, which stops the close or the pending command.
                CloseOptions closeOption = mDialogService.ShowPopUp(STRResourceManager.Instance.GetString(Resources.SaveBeforeClosing), ButtonOptions.YesNo, "", "Save_32.png").Item2;

                switch (closeOption)
                {
                    case CloseOptions.Yes:
                        if (!Save())
                        {
                            return false;
                        }
                        break;

                    case CloseOptions.No:
                        break;

                    case CloseOptions.Cancel:
                        return false;
                }
            }
            else if ((DirtyMode == DirtyModes.kHardware) && IsDirtyHardware)
            {
                // In hardware mode, Yes flashes the layout first, and the method then returns true
                // regardless of what the write reported. Cancel stops the pending action.
                CloseOptions closeOption = mDialogService.ShowPopUp(STRResourceManager.Instance.GetString(Resources.FlashBeforeClosing), ButtonOptions.YesNo, null, "DownloadOnDevice_32.png").Item2;

                switch (closeOption)
                {
                    case CloseOptions.Yes:
                        WriteTheHardwareConfiguration();
                        break;

                    case CloseOptions.No:
                        break;

                    case CloseOptions.Cancel:
                        return false;
                }
            }

            return true;
        }

        private void CheckBeforeLosingChangesOnConnectionLost()
        {
            // Called from the watcher just before shutdown, so this prompt has no path that keeps
            // the application running. The user can only save the changes or lose them.
            if ((DirtyMode == DirtyModes.kFile) && IsDirtyFile)
            {
                var closeOption = mDialogService.ShowPopUp(
                    STRResourceManager.Instance.GetString(Resources.ConnectionLost) + "\n"
                    + STRResourceManager.Instance.GetString(Resources.SaveBeforeClosing),
                    ButtonOptions.YesNo, "", "Save_32.png").Item2;

                if(closeOption == CloseOptions.Yes)
                {
                    Save();
                }
            }
            else if ((DirtyMode == DirtyModes.kHardware) && IsDirtyHardware)
            {
                // Hardware-mode changes cannot be flashed once the connection is lost, so Yes
                // opens SaveAs to keep them in a file. With nothing dirty, only the
                // connection-lost error is shown.
                var closeOption = mDialogService.ShowPopUp(
                    STRResourceManager.Instance.GetString(Resources.ConnectionLost) + "\n"
                    + STRResourceManager.Instance.GetString(Resources.SaveBeforeClosing),
                    ButtonOptions.YesNo, null, "Save_32.png").Item2;

                if (closeOption == CloseOptions.Yes)
                {
                    SaveAs();
                }
            }
            else
            {
                mDialogService.ShowErrorPopUp(STRResourceManager.Instance.GetString(Resources.ConnectionLost));
            }
        }

        private void AskBeforeClosing(CancelEventArgs e)
        {
            if (!CheckBeforeLosingChanges())
            {
                // Setting Cancel keeps the window open; leaving it unset lets the close go ahead.
                e.Cancel = true;
            }
        }

        private void OpenVersion()
        {
            // Shows the product version taken from the executing assembly file's version
            // information.
            Assembly assembly = Assembly.GetExecutingAssembly();
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            string version = versionInfo.ProductVersion;
            mDialogService.ShowPopUp(STRResourceManager.Instance.GetString(Resources.Version, version));
        }

        private void FactoryReset()
        {
            // A true result means the user backed out of the unsaved-changes prompt. In that case
            // InitCheckBeforeLosingChanges has already reset RunningCommand.
            if (InitCheckBeforeLosingChanges(RibbonCommand.kFactoryReset))
            {
                return;
            }

            (bool? result, CloseOptions outInfo) = mDialogService.ShowPopUp(STRResourceManager.Instance.GetString(Resources.AreYouSure), ButtonOptions.YesNo);
            // Proceeds only on an explicit confirmation: a dialog result of true and a close
            // option other than Cancel or No.
            if (result.HasValue && (result.Value != false) && (outInfo != CloseOptions.Cancel) && (outInfo != CloseOptions.No))
            {
                try
                {
                    // The reset itself is WriteGpbConfiguration called with null.
                    // SetDirtyFlag(kFactoryReset) clears both flags before
                    // ReadTheHardwareConfiguration runs, so that call's own check finds nothing
                    // dirty and reloads the device state without prompting.
                    mXlApiService.WriteGpbConfiguration(null);
                    mDialogService.ShowPopUp(STRResourceManager.Instance.GetString(Resources.FlashSuccessfullyReset));
                    SetDirtyFlag(RibbonCommand.kFactoryReset);
                    ReadTheHardwareConfiguration();
                }
                catch (DeviceNotFoundException)
                {
                    mDialogService.ShowErrorPopUp(STRResourceManager.Instance.GetString(Resources.FlashErrorDeviceNotFound));
                    mLoggerService.WriteLine(STRResourceManager.Instance.GetString(Resources.FlashErrorDeviceNotFound));
                }
                catch (Exception e)
                {
                    mDialogService.ShowErrorPopUp(e.Message);
                    mLoggerService.WriteLine(e.Message);
                }
            }
            // Resets RunningCommand on every exit path, including a declined confirmation and a
            // failed reset, where SetDirtyFlag is not reached.
            RunningCommand = RibbonCommand.kNone;
        }

        /// <summary>
        /// Validation error types that block flashing. Other errors reported by
        /// HardwareVariant.Validate are only logged.
        /// </summary>
        private List<ValidationErrorType> filterValidationErrors = new List<ValidationErrorType>
        {
            ValidationErrorType.Invalid,
            ValidationErrorType.StatusFilterNotSupported,
            ValidationErrorType.FilterValueNotSupported,
            ValidationErrorType.FilterDuplicate,
            ValidationErrorType.FilterTooManyOrCondition,
            ValidationErrorType.FilterPortsNotSupported,
            ValidationErrorType.FilterTooManyBlocks,
        };

        private void WriteTheHardwareConfiguration()
        {
            // The steps run in order: segment check, rebuild from the layout, transformation to
            // GPB, validation against the variant, then the actual write. Any step that fails
            // returns before the device is written.
            var flashCheck = CheckBeforeFlashing();
            if (flashCheck.hasError)
            {
                mDialogService.ShowErrorPopUp(flashCheck.errorMsg);
                mLoggerService.WriteLine(flashCheck.errorMsg);

                return;
            }

            try
            {
                // Declining the wrong-filter prompt stops the write; otherwise it flashes without
                // the invalid filters, because GetFilterListFromUplinks leaves them out.
                var (isValid, hwCfg) = WriteLayoutAndFilterIntoConfiguration();
                if (!isValid)
                {
                    return;
                }
                // Only the first transformed configuration is validated and logged, and
                // HardwareVariant is dereferenced here without a null check.
                var configs = mTransformerService.TransformToGpbConfigurations(hwCfg);
                var vals = HardwareVariant.Validate(configs.First()).ToList();

                foreach (var v in vals)
                {
                    mLoggerService.WriteLine(v.GetErrorText());
                }

                // Intersect tests whether any reported error type is in filterValidationErrors.
                // For example, a FilterDuplicate error blocks the write, while a type not in the
                // list passes after being logged.
                if (vals.Select(e => e.GetValidationErrorType()).Intersect(filterValidationErrors).Any())
                {
                    mDialogService.ShowPopUp("Filter validation error! \n\n Hardware limitations regarding the filter settings exceeded. \n\nPlease see the online help for further information.",
                        ButtonOptions.OK, "Validation error", null, HelpReference.URL.PropertyWindow);
                    return;
                }

                mLoggerService.WriteLine("Write GPB config (full): " + configs[0]);

                // mPersistencyService performs the write to the device. Only after it returns are
                // the success message and SetDirtyFlag(kWriteHardware) reached; that call clears
                // the hardware flag but keeps any file dirtiness.
                mPersistencyService.WriteHardwareConfiguration(hwCfg);

                mLoggerService.WriteLine("Successfully configured hardware");
                mDialogService.ShowPopUp(STRResourceManager.Instance.GetString(Resources.SuccessCfgHwd));
                SetDirtyFlag(RibbonCommand.kWriteHardware);
            }
            catch (ExpectedDisconnectException e)
            {
                // Watching is stopped first so the watcher does not raise its own connection-lost
                // prompt while the device is away. The user is then told, and the application
                // closes.
                StopWatching();
                mDialogService.ShowPopUp(e.Message + "\n\nEthernet Device Configuration is closing.", ButtonOptions.OK, null, "Warning_32.png");
                Application.Current.Shutdown();
            }
            catch (DeviceNotFoundException)
            {
                mDialogService.ShowErrorPopUp(STRResourceManager.Instance.GetString(Resources.FlashErrorDeviceNotFound));
                mLoggerService.WriteLine(STRResourceManager.Instance.GetString(Resources.FlashErrorDeviceNotFound));
            }
            catch (Exception e)
            {
                mDialogService.ShowErrorPopUp(e.Message);
                mLoggerService.WriteLine(e.Message);
            }
        }

        private void ReadTheHardwareConfiguration()
        {
            // Watching starts before the unsaved-changes check, so it runs even when the user
            // cancels the read.
            StartWatching();
            if (InitCheckBeforeLosingChanges(RibbonCommand.kReadHardware))
            {
                return;
            }

            // The file name is cleared through its field, so no change is raised here. The
            // IsDirtyFile assignment in SetDirtyFlag later refreshes ApplicationName.
            mConfigName = string.Empty;
            Reset();

            try
            {
                // The raw GPB configuration is read only to log it; the model configuration comes
                // from mPersistencyService. HardwareConnectionStatus shows the index one-based, so
                // index 0 appears as [1].
                var cfg = mXlApiService.ReadGpbConfiguration();
                mLoggerService.WriteLine("Read GPB config: " + cfg);
                HardwareConnectionStatus = "Connected to " + HardwareConnected + " [" + (HardwareIndex + 1) + "]";
                HardwareConfiguration = mPersistencyService.ReadHardwareConfiguration();
            }
            catch (Exception e)
            {
                mDialogService.ShowErrorPopUp(Resources.ErrorReadingFlashDefault);
                mLoggerService.WriteLine(e.Message);
            }
            // Runs after an error too, so a failed read still leaves a clean hardware-mode state
            // with RunningCommand at kNone.
            SetDirtyFlag(RibbonCommand.kReadHardware);
        }

        public void OpenConfiguration(string path = null, bool forceDirty = false)
        {
            if (InitCheckBeforeLosingChanges(RibbonCommand.kOpen))
            {
                return;
            }

            try
            {
                // Without a path, the open dialog asks for one. An explicit false result ends the
                // command, and the finally block resets RunningCommand.
                if (string.IsNullOrEmpty(path))
                {
                    bool? result;
                    (result, path) = mDialogService.ShowOpenFileDialog(STRResourceManager.Instance.GetString(Resources.XMLFileFilter));
                    if (result == false)
                    {
                        return;
                    }
                }

                // The extension comparison is exact, so a file named a.XML is reported as having a
                // wrong extension.
                if (System.IO.Path.GetExtension(path) == ".gpb")
                {
                    OpenGpbFile(path);
                }
                else if (System.IO.Path.GetExtension(path) == ".xml")
                {
                    // False means the file was for another hardware type and nothing was loaded.
                    if (!OpenXmlFile(path))
                    {
                        return;
                    }
                }
                else
                {
                    mDialogService.ShowErrorPopUp(STRResourceManager.Instance.GetString(Resources.WrongFileExtension, System.IO.Path.GetExtension(path)));
                    return;
                }

            }
            catch (XmlSchemaValidationException xsve)
            {
                // Schema errors come from Serialization.Validate in OpenXmlFile and get their own
                // message. Any other failure is shown with its plain message.
                mDialogService.ShowErrorPopUp("File could not be opened because the xml schema was invalid: " + xsve.Message);
                mLoggerService.WriteLine(xsve.Message);
                return;
            }
            catch (Exception e)
            {
                mDialogService.ShowErrorPopUp("File could not be opened: " + e.Message);
                mLoggerService.WriteLine(e.Message);
                return;
            }
            finally
            {
                // Runs on every exit, including the early returns, so OnDirtyCfg reacts to edits
                // again afterwards.
                RunningCommand = RibbonCommand.kNone;
            }

            // Reached only after a successful load. It marks the opened configuration as unsaved
            // even though it matches the file.
            if (forceDirty)
            {
                IsDirtyFile = true;
            }
        }

        private void OpenGpbFile(string fileName)
        {
            Config cfg;
            // Reads the GPB file, converts it into the model for the connected hardware type, and
            // then follows the same loading path as XML files.
            GpbFileReader.ReadFromFile(fileName, out cfg);

            mLoggerService.WriteLine($"Successfully loaded {Path.GetFileName(fileName)}");

            Model.HardwareConfiguration newConfiguration = mTransformerService.TransformToAbstractConfiguration(cfg, mXlApiService.ToHwTypeNum(HardwareConnected));
            OpenHardwareConfigFromFile(fileName, newConfiguration);
        }

        private void OpenHardwareConfigFromFile(string fileName, Model.HardwareConfiguration newConfiguration)
        {
            // Clears the layout and switches to file mode before validation. The dirty flags are
            // settled afterwards by SetDirtyFlag.
            Reset();
            DirtyMode = DirtyModes.kFile;

            bool needForceDirty = false;

            var validator = new ConfigurationVersusVariantValidator(mXlApiService);

            List<string> moduleErrorMessages;
            if (!validator.Validate(newConfiguration, HardwareVariant, out moduleErrorMessages))
            {
                int errNum = 1;
                string errMsg = STRResourceManager.Instance.GetString(Resources.ChannelFindingHeader) + "\n\n";
                foreach (string s in moduleErrorMessages)
                {
                    errMsg += String.Format("{0}. {1}\n", errNum++, s);
                }

                errMsg += "\n" + STRResourceManager.Instance.GetString(Resources.ChannelFindingFoot);

                mDialogService.ShowErrorPopUp(errMsg);
                needForceDirty = true;
            }

            HardwareConfiguration = newConfiguration;
            ConfigName = fileName;

            // SetDirtyFlag(kOpen) clears the file flag, so the forced dirty state must be set
            // after it; set earlier, it would be lost. A file that failed validation therefore
            // shows as modified.
            SetDirtyFlag(RibbonCommand.kOpen);

            if (needForceDirty)
            {
                IsDirtyFile = true;
            }
        }

        private bool OpenXmlFile(string fileName)
        {
            Model.HardwareConfiguration newConfiguration = Serialization.Deserialize(fileName);

            mLoggerService.WriteLine($"Successfully loaded {Path.GetFileName(fileName)}");

            // The hardware type is taken from the runtime type name of the first interface
            // configuration and must match the connected device. Otherwise an incompatibility
            // popup is shown and false is returned.
            var hwInCfg = newConfiguration.VectorInterfaceConfigurations.FirstOrDefault();
            var hwInCfgHwType = mXlApiService.ToHwTypeNum(hwInCfg.GetType().Name);

            if (hwInCfgHwType == mXlApiService.ToHwTypeNum(HardwareConnected))
            {
                // A version newer than Serialization.AppVersion shows a warning and skips
                // Serialization.Validate. Otherwise the file is checked against the schema, which
                // throws errors that OpenConfiguration reports; an unparsable version also takes
                // this validation path.
                if (Version.TryParse(newConfiguration.Version, out Version cfgVersion) && cfgVersion > Serialization.AppVersion)
                {
                    mDialogService.ShowPopUp(STRResourceManager.Instance.GetString(Resources.WrongCfgVersion, Serialization.AppVersion.ToString(), cfgVersion.ToString()), ButtonOptions.OK, Resources.VersionMismatch);
                }
                else
                {
                    Serialization.Validate(fileName);
                }
                OpenHardwareConfigFromFile(fileName, newConfiguration);
                return true;
            }
            else
            {
                mDialogService.ShowPopUp(STRResourceManager.Instance.GetString(Resources.HWIncompatibleCfgHWType, HardwareConnected, hwInCfgHwType.ToString(), Resources.Error));
                return false;
            }
        }

        private void NewConfiguration()
        {
            if (InitCheckBeforeLosingChanges(RibbonCommand.kNew))
            {
                return;
            }
            // Clearing ConfigName makes a later Save fall through to SaveAs. kNew leaves the file
            // clean but marks the hardware as dirty.
            Reset();
            ConfigName = string.Empty;
            SetDirtyFlag(RibbonCommand.kNew);
        }

        private void NewConfigurationTemplate(Tuple<string, string, string> path)
        {
            // Reset runs before the hardware type check, so an incompatible template leaves an
            // empty layout and the dirty flags untouched. RunningCommand is reset at the end to
            // cover that path.
            if (InitCheckBeforeLosingChanges(RibbonCommand.kNewTemplate))
            {
                mLoggerService.WriteLine("New Template canceled!");
                return;
            }
            Reset();

            // Item3 of the menu tuple is the template's full path.
            Model.HardwareConfiguration newConfiguration = Serialization.Deserialize(path.Item3, true);

            mLoggerService.WriteLine($"Successfully loaded {Path.GetFileName(path.Item3)}");

            Model.VectorInterfaceConfiguration hwInCfg = newConfiguration.VectorInterfaceConfigurations.First();
            var hwInCfgHwType = mXlApiService.ToHwTypeNum(hwInCfg.GetType().Name);

            if (hwInCfgHwType == mXlApiService.ToHwTypeNum(HardwareConnected))
            {
                HardwareConfiguration = newConfiguration;
                SetDirtyFlag(RibbonCommand.kNewTemplate);
            }
            else
            {
                mDialogService.ShowErrorPopUp(STRResourceManager.Instance.GetString(Resources.HWIncompatibleCfgHWType, HardwareConnected, hwInCfgHwType.ToString(), Resources.Error));
            }

            if (Version.TryParse(newConfiguration.Version, out Version cfgVersion) && cfgVersion > Serialization.AppVersion)
            {
                mDialogService.ShowPopUp(STRResourceManager.Instance.GetString(Resources.WrongCfgVersion, Serialization.AppVersion.ToString(), cfgVersion.ToString()), ButtonOptions.OK, Resources.VersionMismatch);
            }

            // ConfigName is cleared so a later Save asks for a file name through SaveAs rather
            // than writing over the template path.
            ConfigName = "";
            RunningCommand = RibbonCommand.kNone;
        }

        private bool Save()
        {
            try
            {
                // With no file yet, Save behaves exactly like SaveAs, including its dialog.
                if (string.IsNullOrEmpty(ConfigName))
                {
                    return SaveAs();
                }

                (bool isValid, Model.HardwareConfiguration cfg) = WriteLayoutAndFilterIntoConfiguration();
                // isValid is false when the user declined to continue with invalid uplink filters,
                // in which case nothing is written. A segment without a physical port throws
                // inside WriteLayoutInConfiguration and ends in the catch below.
                if (!isValid)
                {
                    return false;
                }

                Serialization.Serialize(cfg, ConfigName);
                SetDirtyFlag(RibbonCommand.kSave);
            }
            catch (Exception e)
            {
                mDialogService.ShowErrorPopUp(e.Message);
                mLoggerService.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        private bool SaveAs()
        {
            try
            {
                (bool? result, string fileName) = mDialogService.ShowSaveFileDialog(STRResourceManager.Instance.GetString(Resources.XMLFileFilter), ConfigName);
                // The dialog suggests the current ConfigName as the file name. ConfigName changes
                // only after the file has been written.
                if (result != false)
                {
                    (bool isValid, Model.HardwareConfiguration cfg) = WriteLayoutAndFilterIntoConfiguration();
                    if (!isValid)
                    {
                        return false;
                    }

                    Serialization.Serialize(cfg, fileName);
                    ConfigName = fileName;

                    SetDirtyFlag(RibbonCommand.kSaveAs);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                mDialogService.ShowErrorPopUp(e.Message);
                mLoggerService.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        private void Reset()
        {
            // Clearing the layout is delegated entirely to the layout service.
            mLayoutService.Reset();
        }
        #endregion

        #region layout and filter creation, clean-up
        public (bool isValid, Model.HardwareConfiguration cfg) WriteLayoutAndFilterIntoConfiguration()
        {
            // Works in two stages: the layout becomes a new model configuration, then uplinks and
            // their filters are added to its interface configuration. The flag is false only when
            // the user declined to continue with invalid filters.
            Model.HardwareConfiguration cfg = WriteLayoutInConfiguration();
            bool isValid = WriteUplinkFilterInConfiguration(ref cfg);
            return (isValid, cfg);
        }

        private Model.HardwareConfiguration WriteLayoutInConfiguration()
        {
            // Builds a fresh configuration on each call: one ethernet configuration per network
            // with its segments, ports and valid VLANs, followed by one interface configuration
            // for the connected device with a channel per physical port.
            Model.HardwareConfiguration hardwareConfiguration = new Model.HardwareConfiguration();

            foreach (Item.Model.Network network in mLayoutService.Networks)
            {
                Model.AbstractEthernetConfiguration netCfg = new Model.AbstractEthernetConfiguration()
                {
                    NetworkName = network.Name
                };

                foreach (Item.Model.Segment segment in network.Segments)
                {
                    // Switch segments map to Switch and every other segment type to Mirror.
                    // Settings specific to direct links and switches fall back to defaults for
                    // other types: transparency and gPTP forwarding false, Master, and
                    // BufferPerPort.
                    Model.Segment tmpSegCfg = new Model.Segment()
                    {
                        Name = segment.Name,
                        SegmentType = segment is Item.Model.Switch ? Model.SegmentEnumType.Switch : Model.SegmentEnumType.Mirror,
                        LinkTransparency = (segment as Item.Model.DirectLink)?.Transparency == true,
                        LTMasterSlave = (segment as Item.Model.DirectLink)?.LTMasterSlave ?? Model.LTMasterSlaveSelectionType.Master,
                        ForwardGPTP = (segment as Item.Model.Switch)?.ForwardGPTP == true,
                        PowerOnState = segment.PowerOnState,
                        PowerOffState = segment.PowerOffState,
                        SwitchFrameForwardType = (segment as Item.Model.Switch)?.SwitchMode ?? Model.FrameForwardType.BufferPerPort
                    };

                    // Throws for a segment without physical ports. When flashing,
                    // CheckBeforeFlashing reports the same condition earlier; Save and SaveAs show
                    // this exception's message.
                    if (!segment.PhysicalPorts.Any())
                    {
                        throw new Exception("Segment without Physical Port is not allowed!");
                    }

                    foreach (Item.Model.Port port in segment.Ports)
                    {
                        Model.Port newPort = new Model.Port()
                        {
                            UniqueId = port.UID,
                            Name = port.Name,
                        };

                        tmpSegCfg.Ports.Add(newPort);
                        var dl = segment as Item.Model.DirectLink;
                        // The direct link's master port is matched by name, and its UniqueId, or
                        // an empty string if that is null, is stored as the segment's master
                        // reference.
                        if ((dl != null) && (dl.LTMasterPort.ItemSelected.Name.Equals(newPort.Name)))
                        {
                            tmpSegCfg.LTMasterPortRef = newPort.UniqueId ?? "";
                        }

                        // VLAN data is written only when the variant supports VLANs; otherwise
                        // ports carry only their id and name.
                        if (this.HardwareVariant.SupportsVLAN)
                        {
                            if (port.Untag)
                            {
                                newPort.EgressVLANConfiguration = new Model.EgressVLANConfiguration
                                {
                                    EgressUntag = true,
                                    EgressUntagCount = 1,
                                };
                            }

                            if (port.Membership.Count > 0)
                            {
                                newPort.VLANMemberships = new List<Model.VLANMembership>();
                                foreach (Item.Util.VLan vlan in port.Membership)
                                {
                                    newPort.VLANMemberships.Add(new Model.VLANMembership
                                    {
                                        VLANRef = vlan.UID,
                                    });
                                }

                                // Ingress tagging is written only for ports with at least one
                                // membership. ForceTagging is applied after Default and replaces
                                // it, so a port with both ends up with TagOnlyIfUntagged false.
                                if (port.Default != null)
                                {
                                    newPort.IngressVLANConfiguration = new Model.IngressVLANConfiguration()
                                    {
                                        VLANRef = port.Default.UID,
                                        TagOnlyIfUntagged = true
                                    };
                                }

                                if (port.ForceTagging != null)
                                {
                                    newPort.IngressVLANConfiguration = new Model.IngressVLANConfiguration()
                                    {
                                        VLANRef = port.ForceTagging.UID,
                                        TagOnlyIfUntagged = false
                                    };
                                }
                            }
                        }
                    }
                    netCfg.Segments.Add(tmpSegCfg);
                }

                if (network.VLans.Count > 0)
                {
                    netCfg.VLANs = new List<Model.VLAN>();
                    foreach (Item.Util.VLan vLan in network.VLans)
                    {
                        // Invalid VLANs are left out. A VLAN list is created whenever the network
                        // has any VLAN at all, so it can end up empty.
                        if (vLan.IsValid)
                        {
                            netCfg.VLANs.Add(new Model.VLAN()
                            {
                                Name = vLan.Name,
                                VLANId = vLan.Identifier.Value,
                                UniqueId = vLan.UID,
                            });
                        }
                    }
                }

                hardwareConfiguration.Configurations.Add(netCfg);
            }

            // DynamicVNCreator builds the interface configuration from the device type name.
            // Article and serial numbers are read only while a device is connected.
            Model.VectorInterfaceConfiguration configuration = Model.DynamicVNCreator.CreateInstance(this.HardwareConnected);
            configuration.HwIndex = this.HardwareIndex;
            if (mXlApiService.IsDeviceConnected())
            {
                configuration.ArticleNumber = mXlApiService.GetArticleNumber();
                configuration.SerialNumber = mXlApiService.GetSerialNumber();
            }
            configuration.EthernetConfiguration = new Model.EthernetConfiguration();

            // portInLayout records the port numbers that already have a channel, so the uplink
            // step below adds channels only for the missing ones.
            List<int?> portInLayout = new List<int?>();
            foreach (var pp in mLayoutService.Ports.OfType<Item.Model.PhysicalPort>())
            {
                portInLayout.Add(pp.PhysicalPortNumberAsInt);

                // Channel ids are new GUIDs on every build (Eth_ followed by a GUID), so they
                // differ between saves. WriteUplinkFilterInConfiguration resolves the uplinks to
                // these ids in the same build.
                Model.EthChannel channel = new Model.EthChannel()
                {
                    UniqueID = "Eth_" + Guid.NewGuid(),
                    PhysicalPortNumber = Convert.ToUInt16(pp.PhysicalPortNumberAsInt),
                    PortRef = pp.UID,
                    MasterSlave = pp.ChannelMode.ItemSelected.MasterSlave,
                    Speed = pp.ChannelMode.ItemSelected.Speed
                };
                if (pp.ChannelMode.ItemSelected.AutoNegotiation.HasValue)
                {
                    channel.AutoNegotiationCapabilities = new List<Model.AutoNegotiationCapability> { pp.ChannelMode.ItemSelected.AutoNegotiation.Value };
                }

                // Auto master/slave with more than one supported speed switches the channel to
                // Speed Auto and advertises every supported speed, replacing the single capability
                // set above; two supported speeds, for example, give two capabilities.
                if (pp.ChannelMode.ItemSelected.MasterSlave == Model.BrClockType.Auto && pp.ChannelMode.ItemSelected.AllSupportedSpeed.Count() > 1)
                {
                    channel.Speed = Model.SpeedType.Auto;
                    channel.AutoNegotiationCapabilities = pp.ChannelMode.ItemSelected.AllSupportedSpeed.Select(speed => pp.ChannelMode.ItemSelected.ConvertSpeedToNegotiationCapability(speed)).ToList();
                }

                // Variant channel PortIDs are zero-based while PhysicalPortNumber is one-based, so
                // physical port 3 matches PortID 2. A matching channel with a PHY of type None on
                // an RJ45 connector forces RJ45; otherwise the selected mode's connector is used.
                if (this.HardwareVariant != null && this.HardwareVariant.Channels.Any(ch => ch.PortID == (channel.PhysicalPortNumber - 1) && ch.PHYs.Find(phy => phy.PhyType == PhyType.None && phy.ConnectorReal == Networkinterfaces.ConfigData.Eth.Connector.RJ45) != null))
                {
                    channel.Connector = Model.ConnectorType.RJ45;
                }
                else
                {
                    channel.Connector = pp.ChannelMode.ItemSelected.Connector;
                }

                // LegacyMode is written only for ports that support it; for other ports it keeps
                // the model's default.
                if (pp.SupportLegacyMode)
                {
                    channel.LegacyMode = pp.ActivateLegacyMode;
                }

                configuration.EthernetConfiguration.EthChannels.Add(channel);
            }

            // Ports used by Ethernet master or mirror uplinks but not placed in the layout still
            // get a bare channel with a new id. A null port id becomes port number 0.
            configuration.EthernetConfiguration.EthChannels.AddRange(AllUplinks
                .Where(u => u.Is(Networkinterfaces.ConfigData.Uplink.UplinkType.EthMaster) || u.Is(Networkinterfaces.ConfigData.Uplink.UplinkType.Mirror))
                .SelectMany(u => u.PortIDs)
                .Where(p => !portInLayout.Contains(p))
                .Select(
                    portId => new Model.EthChannel()
                    {
                        UniqueID = "Eth_" + Guid.NewGuid(),
                        PhysicalPortNumber = (ushort)(portId ?? 0)
                    }));

            hardwareConfiguration.Configurations.Add(configuration);

            return hardwareConfiguration;
        }

        private bool WriteUplinkFilterInConfiguration(ref Model.HardwareConfiguration cfg)
        {
            List<Model.Uplink> newUplinkCollection = new List<Model.Uplink>();
            // Uplinks are attached to the first interface configuration in cfg, which is the one
            // WriteLayoutInConfiguration added.
            var hwInCfg = cfg.VectorInterfaceConfigurations.First();
            if (hwInCfg == null)
            {
                return true;
            }

            string wrongUplinkName = "";
            foreach (Item.Model.Uplink uplink in this.AllUplinks)
            {
                bool wrongFilter = false;
                // USB uplinks take Enabled from IsActive, while Ethernet master and mirror uplinks
                // use GetIsActiveForHardware. Uplinks of any other connection type are not
                // written.
                if (uplink.Connections.ItemSelected == Networkinterfaces.ConfigData.Uplink.UplinkType.USB)
                {
                    Model.USBUplink usbUplink = new Model.USBUplink()
                    {
                        Enabled = uplink.IsActive,
                        SparePassFilter = uplink.GetMainPassStatusFilter()
                    };

                    (usbUplink.Filters, wrongFilter) = GetFilterListFromUplinks(uplink);

                    newUplinkCollection.Add(usbUplink);
                }
                else if (uplink.Connections.ItemSelected == Networkinterfaces.ConfigData.Uplink.UplinkType.EthMaster)
                {
                    // The channel references are the unique ids of the uplink's channels with a
                    // port number above zero, joined by spaces, such as "Eth_a Eth_b".
                    var chanRefs = hwInCfg.EthernetConfiguration.EthChannels.Where(x => x.PhysicalPortNumber > 0 && uplink.PortIDs.Contains(x.PhysicalPortNumber))
                        .Select(x => x.UniqueID);

                    Model.VectorEthernetUplink ethUplink = new Model.VectorEthernetUplink()
                    {
                        EthChannelRefs = string.Join(" ", chanRefs),
                        Enabled = uplink.GetIsActiveForHardware,
                        SparePassFilter = uplink.GetMainPassStatusFilter()
                    };

                    (ethUplink.Filters, wrongFilter) = GetFilterListFromUplinks(uplink);

                    newUplinkCollection.Add(ethUplink);
                }
                else if (uplink.Connections.ItemSelected == Networkinterfaces.ConfigData.Uplink.UplinkType.Mirror)
                {
                    // A mirror uplink references only the first matching channel, or an empty
                    // string when none matches.
                    Model.EthChannel pp = hwInCfg.EthernetConfiguration.EthChannels.FirstOrDefault(x => uplink.PortIDs.Contains(x.PhysicalPortNumber));

                    Model.MirrorUplink mirrorUplink = new Model.MirrorUplink
                    {
                        EthChannelRef = pp != null ? pp.UniqueID : "",
                        Enabled = uplink.GetIsActiveForHardware,
                        SparePassFilter = uplink.GetMainPassStatusFilter()
                    };

                    List<Model.And> tmpFilter;
                    (tmpFilter, wrongFilter) = GetFilterListFromUplinks(uplink);

                    if (tmpFilter.Count > 0)
                    {
                        mirrorUplink.Filters = tmpFilter;
                    }

                    // A mirror uplink is written only when it has filters, is enabled, or has
                    // SparePassFilter false; otherwise it is left out.
                    if ((mirrorUplink.Filters.Count > 0) || mirrorUplink.Enabled || (mirrorUplink.SparePassFilter == false))
                    {
                        newUplinkCollection.Add(mirrorUplink);
                    }
                }

                if (wrongFilter == true)
                {
                    // Names of uplinks with invalid filters are collected one per line, so a
                    // single prompt lists them all.
                    wrongUplinkName = wrongUplinkName + (wrongUplinkName.Length > 0 ? "\n" : "") + STRResourceManager.Instance.GetString(Resources.WrongFilterUplinkName, uplink.Name);
                }

            }

            if (wrongUplinkName.Length > 0)
            {
                // Only an explicit No stops the save or write. Any other answer continues without
                // the invalid filters.
                var (_, res) = mDialogService.ShowPopUp(wrongUplinkName + "\n" + STRResourceManager.Instance.GetString(Resources.DoYouWantToSave), ButtonOptions.YesNo);
                if (res == CloseOptions.No)
                {
                    return false;
                }

            }


            // When no uplink was built, the interface configurations keep their uplinks as
            // created. Otherwise every interface configuration in cfg receives the same list.
            if (newUplinkCollection.Count > 0)
            {
                foreach (Vector.HardwareConfigurator.Model.AbstractDataModel.ConfigurationBase cb in Model.Helper.EmptyIfNull(cfg.Configurations))
                {
                    if (cb is Model.VectorInterfaceConfiguration interfaceConfiguration)
                    {
                        interfaceConfiguration.Uplinks = newUplinkCollection;
                    }
                }
            }
            return true;
        }

        private (List<Model.And> filters, bool hasInvalidFilter) GetFilterListFromUplinks(Item.Model.Uplink uplink)
        {
            // Each Filter becomes one And node of its properties. A port filter becomes an Or of
            // its active ports and is dropped when none is active; direction filters are always
            // taken; other valid properties add their equality. Any invalid property drops the
            // whole filter and sets hasInvalidFilter, so a filter with a valid direction and an
            // invalid port filter is not written.
            bool hasInvalidFilter = false;
            List<Model.And> filters = new List<Model.And>();

            foreach (Item.Model.Filter filter in uplink.Filters.OfType<Item.Model.Filter>())
            {
                Model.And tmpFilter = new Model.And() { PassFilter = filter.IsPass };

                bool validFilter = true;
                foreach (Item.Util.BasicFilterProperty property in filter.Filters)
                {
                    Item.Util.FilterPorts portFilter = property as Item.Util.FilterPorts;
                    if (portFilter != null)
                    {
                        if (portFilter.IsValid)
                        {
                            Model.Or tmpOrPortFilter = new Model.Or();
                            foreach (Item.Util.FilterPort p in portFilter.AllPorts)
                            {
                                if (p.IsActiv)
                                {
                                    tmpOrPortFilter.Ports.Add(new Model.PortReference() { PortRef = p.MyPort.UID });
                                }
                            }
                            if (tmpOrPortFilter.Ports.Count > 0)
                            {
                                tmpFilter.FilterOperators.Add(tmpOrPortFilter);
                            }
                        }
                        else
                        {
                            hasInvalidFilter = true;
                            validFilter = false;
                        }
                        continue;
                    }


                    Item.Util.FilterDirection filterDirection = property as Item.Util.FilterDirection;
                    if (filterDirection != null)
                    {
                        tmpFilter.FilterOperators.Add(filterDirection.GenerateEqual());
                        continue;
                    }


                    Item.Util.FilterProperty p_filter = property as Item.Util.FilterProperty;
                    if (p_filter != null && p_filter.IsValid)
                    {
                        tmpFilter.FilterOperators.Add(p_filter.GenerateEqual());
                        continue;
                    }

                    hasInvalidFilter = true;
                    validFilter = false;
                }
                // A filter is kept only when it produced at least one operator and none of its
                // properties was invalid.
                if (tmpFilter.FilterOperators.Count > 0 & validFilter)
                {
                    filters.Add(tmpFilter);
                }
            }

            return (filters, hasInvalidFilter);
        }
        #endregion

        #region Connection and Hardware
        private void GetHardwareInfoFromPlugIn()
        {
            // Without a plugin type for the device name, an error is shown and the current variant
            // stays in place.
            IHWType hwType = mPluginApiService.GetHWType(this.HardwareConnected);
            if (hwType == null)
            {
                mDialogService.ShowErrorPopUp(STRResourceManager.Instance.GetString(Resources.ErrorLoadVariant, HardwareConnected));
                return;
            }

            IHWVariant hwVariant;
            try
            {
                var hwRevision = mXlApiService.GetHWRevision();

                // The variant for the device's revision is preferred, with the type's first
                // variant as a fallback. When the device is not found, the fallback is used
                // directly and the serial number is set to -1, so the title omits it.
                hwVariant = mPluginApiService.GetHWVariant(HardwareConnected, hwRevision) ?? mPluginApiService.GetHWVariants(HardwareConnected).FirstOrDefault();
                SerialNumber = mXlApiService.GetSerialNumber();
            }
            catch (DeviceNotFoundException)
            {
                hwVariant = mPluginApiService.GetHWVariants(HardwareConnected).FirstOrDefault();
                SerialNumber = -1;
            };

            if (hwVariant != null)
            {
                // Assigning a different variant stops watching and clears the layout through the
                // HardwareVariant setter.
                this.HardwareVariant = hwVariant;
            }
        }
        #endregion

        #region Dirty tests
        /// <summary>
        /// Set the Dirty flag in OnChange
        /// </summary>
        /// <param name="sender">Unused parameter</param>
        /// <param name="e">Unused parameter</param>
        private void OnDirtyCfg(object sender, EventArgs e)
        {
            // Change events are ignored while a command runs, so loading or resetting a
            // configuration does not mark it as changed.
            if (RunningCommand == RibbonCommand.kNone)
            {
                SetDirtyFlag(RibbonCommand.kOnChange);
            }
        }

        /// <summary>
        /// Set the Dirty flag with the parameter
        /// </summary>
        /// <param name="command">Command</param>
        private void SetDirtyFlag(RibbonCommand command)
        {
            // RunningCommand is reset first, which ends the command that
            // InitCheckBeforeLosingChanges began.
            RunningCommand = RibbonCommand.kNone;

            // kWriteHardware clears only the hardware flag, and Save and SaveAs clear only the
            // file flag and select file mode. New and templates mark the hardware dirty in
            // hardware mode, Open marks it dirty in file mode, and edits mark both. Read, factory
            // reset and any other value clear both flags and select hardware mode.
            switch (command)
            {
                case RibbonCommand.kWriteHardware:
                    //Reset only Hardware
                    IsDirtyHardware = false;
                    break;

                case RibbonCommand.kReadHardware:
                case RibbonCommand.kFactoryReset:
                default:
                    //Reset Hardware and File
                    IsDirtyFile = false;
                    IsDirtyHardware = false;
                    DirtyMode = DirtyModes.kHardware;
                    break;

                case RibbonCommand.kSave:
                    //Reset only File
                    IsDirtyFile = false;
                    DirtyMode = DirtyModes.kFile;
                    break;

                case RibbonCommand.kSaveAs:
                    //Reset only File
                    IsDirtyFile = false;
                    DirtyMode = DirtyModes.kFile;
                    break;


                case RibbonCommand.kNew:
                    IsDirtyFile = false;
                    IsDirtyHardware = true;
                    DirtyMode = DirtyModes.kHardware;
                    break;

                case RibbonCommand.kNewTemplate:
                    IsDirtyFile = false;
                    IsDirtyHardware = true;
                    DirtyMode = DirtyModes.kHardware;
                    break;

                case RibbonCommand.kOpen:
                    IsDirtyFile = false;
                    IsDirtyHardware = true;
                    DirtyMode = DirtyModes.kFile;
                    break;

                case RibbonCommand.kOnChange:
                    //Have changes
                    IsDirtyFile = true;
                    IsDirtyHardware = true;
                    break;

            }
        }

        /// <summary>
        /// Check if it clean before
        /// </summary>
        /// <param name="command">Command</param>
        /// <returns>return true if a problem occur otherwise return false</returns>
        private bool InitCheckBeforeLosingChanges(RibbonCommand command)
        {
            // Returns true when the command must stop. RunningCommand is set even when no prompt
            // is needed, so edits raised during the command are ignored until it is reset. Read
            // and factory reset prompt only for unsaved file changes in file mode; New, templates
            // and Open prompt in either mode when the matching flag is set; any other command
            // never prompts.
            bool result = false;
            RunningCommand = command;

            switch (command)
            {
                case RibbonCommand.kReadHardware:
                case RibbonCommand.kFactoryReset:
                    if ((DirtyMode == DirtyModes.kFile) && IsDirtyFile)
                    {
                        result = !CheckBeforeLosingChanges();
                        // On a stop, RunningCommand is reset here, because the command returns
                        // before it reaches SetDirtyFlag.
                        if (result)
                        {
                            RunningCommand = RibbonCommand.kNone;
                        }
                    }
                    break;

                case RibbonCommand.kNew:
                case RibbonCommand.kNewTemplate:
                case RibbonCommand.kOpen:
                    if ((DirtyMode == DirtyModes.kHardware) && IsDirtyHardware)
                    {
                        result = !CheckBeforeLosingChanges();
                        if (result)
                        {
                            RunningCommand = RibbonCommand.kNone;
                        }
                    }
                    else if ((DirtyMode == DirtyModes.kFile) && IsDirtyFile)
                    {
                        result = !CheckBeforeLosingChanges();
                        if (result)
                        {
                            RunningCommand = RibbonCommand.kNone;
                        }
                    }
                    break;
            }

            return result;
        }

        public bool ConnectToDevice(int serialNumber, int forcedIndex = -1)
        {
            // A serial number of 0 is rejected outright. SetHwTypeAndIndex must find the device,
            // and its type and index then set HardwareConnected and HardwareIndex.
            if (serialNumber == 0)
            {
                return false;
            }

            if (!mXlApiService.SetHwTypeAndIndex(serialNumber))
            {
                return false;
            }

            this.HardwareConnected = mXlApiService.HwType.ToString();
            GetHardwareInfoFromPlugIn();

            // A forcedIndex other than -1 overrides the index found by the API service.
            if(forcedIndex == -1)
                this.HardwareIndex = mXlApiService.DevIndex.Value;
            else
                this.HardwareIndex = forcedIndex;

            // A fresh connection starts with both dirty flags cleared without any prompt, and then
            // watching starts.
            IsDirtyHardware = false;
            IsDirtyFile = false;

            StartWatching();

            return true;
        }

        private void MHardwareService_HardwareVariantChanged(object sender, EventArgs e)
        {
            // Copies the service's variant. The setter's Set check makes an unchanged value a
            // no-op, so its push back to the service does not loop.
            HardwareVariant = mHardwareService.HardwareVariant;
        }

        private void MHardwareService_HardwareIndexChanged(object sender, EventArgs e)
        {
            // Copies the service's index; an equal value returns early in the setter without
            // touching DevIndex.
            HardwareIndex = mHardwareService.HardwareIndex;
        }

        private void MHardwareService_HardwareConfigurationChanged(object sender, EventArgs e)
        {
            // Copies the service's configuration; the setter forwards it to the service again only
            // if it differs from the stored one.
            HardwareConfiguration = mHardwareService.HardwareConfiguration;
        }
        #endregion
    }
}
