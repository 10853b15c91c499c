/*
 * Connects a host-loaded add-in to one device through a control service client, fills the view
 * models of several tabs with device data, and turns user actions from those view models into
 * device calls. Initialize wires the view models, calls Connect, and then picks the extra tabs
 * from the hardware type that Connect read. Connect creates the connection and client, queries
 * host, image, OS, hardware, ERT, power-down and HORM data, and starts a refresh timer. The timer
 * polls only the tab that VisibleView marks as shown, and marshals that work onto the dispatcher
 * captured at connect time. Failures become status messages published to the host's event hub.
 * mCleanupLock is shared by Disconnect, Cleanup, publishing and the background queries, so the
 * client is not released while one of those holds it.
 */
namespace Vector.VTP.ControlPlugin
{
    using System;
    using System.AddIn;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    using GalaSoft.MvvmLight.Ioc;
    using GalaSoft.MvvmLight.Threading;

    using CommonServiceLocator;

    using Vector.VTP.ControlPlugin.Services;
    using Vector.VTP.ControlPlugin.Services.Models;
    using Vector.VTP.ControlPlugin.ViewModels;
    using Vector.VTP.Core.Plugin.AddInViews_V2;
    using Vector.VTP.Core.UI;

    using Control = Vector.VTP.Control;
    using Timer = System.Timers.Timer;
    using View = Vector.VTP.Core.Plugin.AddInViews_V2.View;
    using EnumVHardwareType = Vector.VTP.Control.VHardwareType;
    using EnumVtpResult = Vector.VTP.Control.VtpResult;
    using Messages;
    using MessageBox = System.Windows.Forms.MessageBox;

    [AddIn("Tool Platform", Version = "1.0")]
    public partial class ControlPlugin : IApplicationAddIn, IAddIn, IPluginView, IPluginKernel, ISubscriber, Services.IFileIOService, Services.IWindowService
    {
        #region native helper

        /// <summary>
        /// Win32 call used around each modal dialog and message box: the parent window is disabled
        /// first and re-enabled in a finally block, so the host stays disabled for exactly as long
        /// as the dialog is open, even if showing it throws. The returned previous state is
        /// ignored.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool EnableWindow(IntPtr hwnd, bool enable);

        #endregion

        #region fields

        /// <summary>
        /// Tabs handed to the host through Views. The list stays null until Initialize builds it.
        /// Items come out in the order they were added, and the remote core tab, when present, is
        /// appended last.
        /// </summary>
        private List<View> mViews;

        #region control API related VMs
        /// <summary>
        /// Gets the kernel connection in Initialize and the control service client after each
        /// successful Connect through UpdateControlServiceClient.
        /// </summary>
        private ChannelMappingViewModel mChannelMappingViewModel = null;

        /// <summary>
        /// Connect does nothing at all while this is null, so Initialize has to set it before
        /// calling Connect. It also supplies HostName for SetActiveVN88CoreConnection and
        /// ImageVersion for the hardware switch.
        /// </summary>
        private ControlViewModel mViewModel = null;
        private DeviceSettingsViewModel mDeviceSettingsViewModel = null;
        /// <summary>
        /// Its Synchronizing flag blocks a new adapter query or write until the matching progress
        /// handler clears it.
        /// </summary>
        private NetworkSettingsViewModel mIpModel = null;
        /// <summary>
        /// Non-null only while an install is running. AddApplication creates it,
        /// StopApplicationAddOrRemove clears it, and while it is set AppInstallProgressHandlerFunc
        /// routes the install progress through it.
        /// </summary>
        private ApplicationKernelService mApplicationKernelService = null;
        private ApplicationSettingsViewModel mApplicationsModel = null;
        /// <summary>
        /// Its Enabled flag follows the HORM state: UpdateHormInformation turns it on only when the
        /// HORM query succeeds and HORM is not enabled.
        /// </summary>
        private RemoteCoreSettingsViewModel mRemoteCoreSettingsModel = null;
        #endregion
        
        #region control API handles
        /// <summary>
        /// Set in Initialize. PostStatusMessage and SetPluginLoaderLock use it without a null
        /// check, so they must not run before Initialize.
        /// </summary>
        private IHost mHost = null;
        /// <summary>
        /// The connection and the client created from it. Connect creates both, and Disconnect
        /// releases the client first and then the connection, under mCleanupLock. A null client
        /// means not connected, and every device operation returns early in that case.
        /// </summary>
        private Control.IControlServiceConnection mConnection = null;
        private Control.IControlServiceClient mClient = null;
        /// <summary>
        /// Cached device data. UpdateImageInformation, UpdateOsInformation and
        /// UpdateHardwareInformation skip their query while their field is set (or while mHwType is
        /// not VNONE). Disconnect resets all three, so a reconnect reads them again.
        /// </summary>
        private Control.VImageInformation mImageInfo = null;
        private Control.VOsInformation mOsInfo = null;
        private Control.VHardwareType mHwType = Control.VHardwareType.VNONE;
        /// <summary>
        /// Filled through the out parameter of StartGetNetworkAdapterConfiguration and read by
        /// GetIpAdapterProgressHandlerFunc once the query reports 100 percent.
        /// </summary>
        private Control.VtpNetworkAdapterList mAdapters = null;
        /// <summary>
        /// Runs parallel to the adapter list: entry i holds the DNS server of adapter i, or 0 when
        /// that adapter's query failed.
        /// </summary>
        private List<uint> mDnsServersPerAdapters = null;
        /// <summary>
        /// One-shot timer that re-arms itself; see StartRefreshTimer and TimerElapsedEventHandler.
        /// </summary>
        private Timer mRefreshTimer = null;
        #endregion
        
        #region plugin state
        /// <summary>
        /// Each view pairs a tab title with its WPF control. The refresh timer, ViewActivated and
        /// PostStatusMessage compare views by reference, so these instances must stay the ones
        /// handed to the host.
        /// </summary>
        private View GeneralView { get; set; }

        private View IpControlView { get; set; }

        private View ApplicationControlView { get; set; }

        /// <summary>
        /// Assigned only when Initialize adds the remote core tab, and null otherwise.
        /// ViewActivated compares against it, which is harmless while it is null because a null
        /// view returns before any comparison.
        /// </summary>
        private View RemoteCoreSettingsView { get; set; }

        private View ChannelMappingView { get; set; }

        private View DeviceSettingsView { get; set; }

        /// <summary>
        /// Captured from the current thread in Connect after a successful connection. Until then,
        /// Dispatch drops every action it is given. Disconnect does not reset it.
        /// </summary>
        private Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// The four progress delegates are created once in the constructor, so every start call
        /// passes the same delegate instance for its operation.
        /// </summary>
        private Control.ProgressNotificationHandler GetIpAdapterProgressHandler { get; set; }

        private Control.ProgressNotificationHandler SetIpAdapterProgressHandler { get; set; }

        private Control.ProgressNotificationHandler AppInstallProgressHandler { get; set; }

        private Control.ProgressNotificationHandler AppUninstallProgressHandler { get; set; }

        /// <summary>
        /// Owner used for every dialog and message box shown here, and the source of Handle for the
        /// window service. ShowDialog swaps it for the dialog while that dialog is open and then
        /// restores it.
        /// </summary>
        public ParentWindow ParentWindow { get; private set; }
        
        private View mVisibleView = null;
        /// <summary>
        /// Set by the Show methods when the host activates a tab, and cleared by ShowPage when the
        /// host shows its own page. The timer thread reads it to decide what to refresh, and null
        /// means nothing is refreshed.
        /// </summary>
        private View VisibleView
        {
            get { return mVisibleView; }
            set { mVisibleView = value; }
        }

        /// <summary>
        /// Busy flags for the two background queries. They are volatile because the timer thread
        /// and the thread-pool tasks both read them: the timer checks them before dispatching a
        /// refresh, and the task sets and clears them.
        /// </summary>
        private volatile bool mUpdatingDateAndTime = false;
        private volatile bool mUpdatingMemoryUsage = false;
        /// <summary>
        /// Shared by Cleanup, Disconnect, PostStatusMessage and the locked parts of
        /// UpdateMemoryUsage and UpdateDateAndTime. C# lock is reentrant, so Cleanup calling
        /// Disconnect, or a locked query posting a status message, does not deadlock.
        /// </summary>
        private object mCleanupLock = new object();
        /// <summary>
        /// Makes Cleanup a one-time operation: later calls return at once.
        /// </summary>
        private bool mHasBeenCleanedUp = false;
        #endregion

        /// <summary>
        /// Static, so every instance shares it. InitLogging sets it and CleanupLogging disposes it,
        /// and Initialize passes it to the connection manager.
        /// </summary>
        private static Core.Logging.Logger.ILogger mLogger = null;

        #endregion
        
        #region constructors
        /// <summary>
        /// Sets the name and icons, creates the progress delegates, and registers this instance as
        /// both the file service and the window service, so view models that resolve those services
        /// get their dialogs shown through this plugin.
        /// </summary>
        public ControlPlugin()
        {
            Name = "Tool Platform";
            IconSet = new IconSet(Properties.Resources.ToolPlatform_16, Properties.Resources.ToolPlatform_32, Properties.Resources.ToolPlatform_48);

            GetIpAdapterProgressHandler = new Control.ProgressNotificationHandler(GetIpAdapterProgressHandlerFunc);
            SetIpAdapterProgressHandler = new Control.ProgressNotificationHandler(SetIpAdapterProgressHandlerFunc);
            AppInstallProgressHandler = new Control.ProgressNotificationHandler(AppInstallProgressHandlerFunc);
            AppUninstallProgressHandler = new Control.ProgressNotificationHandler(AppUninstallProgressHandlerFunc);

            // After this, ServiceLocator.Current resolves from SimpleIoc.Default.
            // ShowDialogUntilResult and UpdateHormInformation depend on that.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<Services.IFileIOService>(() => this);
            SimpleIoc.Default.Register<Services.IWindowService>(() => this);

            DialogHelper.UseSetWindowPosForTopmostWindows();
        }

        #endregion constructors

        #region ipc operations

        /// <summary>
        /// The order matters. The dispatcher helper and logging come first, then culture and
        /// working folder, then the Locator resource that XAML needs, then host registration, then
        /// the views and their handlers, then Connect. Only after Connect are the tabs built and
        /// chosen, because the choice reads the mHwType that Connect filled in. If the connection
        /// fails, mHwType stays VNONE, so no admin settings are enabled and no remote core tab is
        /// added.
        /// </summary>
        public void Initialize(IHost host, IKernelConnection connection, Window parentWindow)
        {
            // MVVM Light's helper records the dispatcher of the calling thread, so Initialize has
            // to run on the UI thread.
            DispatcherHelper.Initialize();
            InitLogging();

            // Both the current thread and the default for new threads get the host locale, so
            // resources looked up on tasks and timer threads use it too; for example a locale of
            // "de-DE" applies to both.
            if (host != null && !string.IsNullOrEmpty(host.Locale))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(host.Locale);
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(host.Locale);
            }

            // Changes the working directory of the whole process to the folder of this assembly,
            // so relative paths resolved later start from there.
            var directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.SetCurrentDirectory(directory);
            }

            // Views can reach the ViewModelLocator under the key "Locator". It has to be merged
            // before any XAML that looks it up is loaded, which here means before the views below
            // are constructed.
            var locatorResourceDictionary = new ResourceDictionary { { "Locator", new ViewModelLocator() } };
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(locatorResourceDictionary);

            mHost = host;
            // Cleanup undoes this subscription and the messenger registration below, in the same
            // order.
            mHost.EventHubService.Subscribe(this);
            // Errors that services and view models report as MVVM status messages go to the host's status line.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<StatusMessage>(this, message => PostStatusMessage(VisibleView, message.Notification));

            // LoadedInPlatformManager later resolves IHost from the container, so this
            // registration must come before that property is first read.
            SimpleIoc.Default.Register(() => mHost);
            SimpleIoc.Default.GetInstance<IConnectionManager>().Logger = mLogger;

            // ParentWindow is still null at this point, so SetParentWindow takes the branch that
            // uses the Owner handle of the host's window.
            SetParentWindow(parentWindow);

            // set control API view model
            var generalView = new ControlMain(this);
            // The view models come from the DataContext of freshly built views, and the "as" casts
            // leave a field null if the type differs. The wiring blocks below check for null, but
            // later code uses some of these fields without a check.
            mViewModel = generalView.DataContext as ControlViewModel;

            // set device settings view model
            var deviceSettingsView = new DeviceSettingsView();
            mDeviceSettingsViewModel = deviceSettingsView.DataContext as DeviceSettingsViewModel;
            if (mDeviceSettingsViewModel != null)
            {
                // Commands on the device settings tab call back into the device operations here. A
                // change of the HormSettings property is handled in
                // DeviceSettingsOnPropertyChanged.
                mDeviceSettingsViewModel.SyncDateAndTimeHandler += (s, e) => SyncDateAndTime();
                mDeviceSettingsViewModel.SyncShutdownDelayHandler += (s, e) => SetShutdownDelay();
                mDeviceSettingsViewModel.ToggleErtHandler += (s, e) => ToggleErtActive();
                mDeviceSettingsViewModel.PropertyChanged += DeviceSettingsOnPropertyChanged;
            }

            // set ip settings view model
            var ipControlView = new NetworkSettingsView();
            mIpModel = ipControlView.DataContext as NetworkSettingsViewModel;
            if (mIpModel != null)
            {
                mIpModel.PropertyChanged += IpModelOnPropertyChanged;
            }

            // set application settings view model
            var applicationControlView = new ApplicationSettingsView();
            mApplicationsModel = applicationControlView.DataContext as ApplicationSettingsViewModel;
            if (mApplicationsModel != null)
            {
                // Add has no sender. The other four handlers receive the affected
                // ApplicationFacade as sender and look up the device application from it.
                mApplicationsModel.AddApplicationHandler += (s, e) => AddApplication();
                mApplicationsModel.RemoveApplicationHandler += RemoveApplication;
                mApplicationsModel.EnableOrDisableApplicationHandler += EnableOrDisableApplication;
                mApplicationsModel.StartOrStopApplicationHandler += StartOrStopApplication;
                mApplicationsModel.SelectedExecutableChangedHandler += SwitchApplicationExecutable;
            }
            
            // set remote core settings view model
            var remoteCoreSettingsView = new RemoteCoreSettingsView();
            mRemoteCoreSettingsModel = remoteCoreSettingsView.DataContext as RemoteCoreSettingsViewModel;

            // set channel mapping view model
            var channelMappingView = new ChannelMappingView();
            mChannelMappingViewModel = channelMappingView.DataContext as ChannelMappingViewModel;
            if (mChannelMappingViewModel != null)
            {
                // The view model's error events turn into status messages in DriverSyncError and
                // ChannelMappingError.
                mChannelMappingViewModel.DriverSyncErrorHandler +=
                    (s, e) => { DriverSyncError(s, e); };

                mChannelMappingViewModel.ChannelMappingErrorHandler +=
                    (s, e) => { ChannelMappingError(s, e); };

                // Set before Connect so the view model already holds the kernel connection when
                // the client reaches it through UpdateControlServiceClient.
                mChannelMappingViewModel.KernelConnection = connection;
            }
            
            // collect DNS servers for each network adapter
            mDnsServersPerAdapters = new List<uint>();

            // try connect
            Connect(connection);

            // Each View pairs a localized tab title with the control built above.
            ChannelMappingView = new View(Properties.Resources.ChannelMappingTabName, channelMappingView);
            GeneralView = new View(Properties.Resources.GeneralTabName, generalView);
            ApplicationControlView = new View(Properties.Resources.ApplicationTabName, applicationControlView);
            IpControlView = new View(Properties.Resources.NetworkSettingsTabName, ipControlView);
            DeviceSettingsView = new View(Properties.Resources.DeviceSettingsTabName, deviceSettingsView);

            // The five standard tabs, in the order the host receives them. The remote core tab can
            // only be appended after them.
            mViews = new List<View>
            {
                GeneralView,
                DeviceSettingsView,
                ApplicationControlView,
                ChannelMappingView,
                IpControlView
            };

            var adminSettingsSupported = false;
            var vnCoreSupported = false;

            // Chooses the extra features from the hardware type. VN8800 gets admin settings and
            // the remote core tab. VCOMMANDER and VL5X get admin settings only when the image
            // version's major part is above 2: "3.1.0" gives 3 and passes, "2.9" fails, and
            // "Unknown" does not parse and also fails. The next six types get admin settings
            // unconditionally, and any other type, VNONE included, gets neither feature.
            switch (mHwType)
            {
                case Control.VHardwareType.VN8800:
                    adminSettingsSupported = true;
                    vnCoreSupported = true;
                    break;
                case Control.VHardwareType.VCOMMANDER:
                case Control.VHardwareType.VL5X:
                    Version imageVersion;
                    // ImageVersion was filled by UpdateImageInformation during Connect and holds
                    // "Unknown" when the device reported nothing.
                    if (Version.TryParse(mViewModel.ImageVersion, out imageVersion))
                    {
                        adminSettingsSupported = imageVersion.Major > 2;
                    }
                    break;
                case Control.VHardwareType.VRACECAR:
                case Control.VHardwareType.VN8945:
                case Control.VHardwareType.VN8970:
                case Control.VHardwareType.VQ8800:
                case Control.VHardwareType.VXDYNO:
                case Control.VHardwareType.VN89XX:
                    adminSettingsSupported = true;
                    break;
            }

            if (adminSettingsSupported)
            {
                // Uses the HostName read during Connect. The return value is ignored, so the admin
                // settings flag is set even when the connection kind is not recognized.
                SetActiveVN88CoreConnection(connection);
                mDeviceSettingsViewModel.AdminSettingsSupported = true;
            }

            // The remote core tab needs both a VN8800 and a host named "platform manager". In
            // every other host that tab's view is built but never shown.
            if (vnCoreSupported && LoadedInPlatformManager)
            {
                mViews.Add(RemoteCoreSettingsView = new View(Properties.Resources.RemoteCoreTabName, remoteCoreSettingsView));
            }
        }

        /// <summary>
        /// TCP port passed to ConnectionFactory for the VN88Core connection. The USB and remote
        /// core variants do not use it.
        /// </summary>
        private const ushort mVN88CorePort = 2810;
        private bool? mLoadedInPlatformManager = null;
        /// <summary>
        /// Computed lazily. The first read resolves IHost from the container (registered in
        /// Initialize), lowercases its name and compares it with "platform manager", so "Platform
        /// Manager" gives true. The result, false included, is cached for every later read.
        /// </summary>
        public bool LoadedInPlatformManager
        {
            get
            {
                if (mLoadedInPlatformManager == null)
                {
                    var hostName = SimpleIoc.Default.GetInstance<IHost>().Name.ToLower();
                    mLoadedInPlatformManager = hostName.Equals("platform manager");
                }

                return mLoadedInPlatformManager == true;
            }
        }

        /// <summary>
        /// Runs at most once, under mCleanupLock. It resets the VN88Core connection for a VN8800,
        /// disconnects only when the connection info reports the Internet type (other connection
        /// kinds are not released here), unsubscribes from the event hub and the messenger,
        /// disposes the logger and removes temporary folders. A device query that holds the lock
        /// makes this method wait until the query has finished.
        /// </summary>
        private void Cleanup()
        {
            lock (mCleanupLock)
            {
                if (mHasBeenCleanedUp) { return; }

                if (mHwType == Control.VHardwareType.VN8800)
                {
                    ResetActiveVN88CoreConnection();
                }

                if (mConnection != null)
                {
                    // GetConnectionInfo may return null, in which case nothing is disconnected
                    // here.
                    var connectionInfo = mConnection.GetConnectionInfo();

                    if (connectionInfo != null && connectionInfo.ConnectionType == Control.ConnectionType.Internet)
                    {
                        Disconnect();
                    }
                }
                
                if (mHost != null)
                {
                    mHost.EventHubService.Unsubscribe(this);
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<StatusMessage>(this);
                }

                CleanupLogging();

                FilePathProvider.RemoveAllTempDirectories();

                mHasBeenCleanedUp = true;
            }
        }
        
        /// <summary>
        /// Does nothing if a timer already exists. The first tick comes after 100 ms. With
        /// AutoReset off, each tick fires once, and the handler sets Interval to 1000, which on a
        /// System.Timers.Timer that has stopped arms one more tick. The result is a chain of ticks
        /// about a second apart that never overlap.
        /// </summary>
        private void StartRefreshTimer()
        {
            if (mRefreshTimer == null)
            {
                mRefreshTimer = new Timer(100);
                mRefreshTimer.AutoReset = false;
                mRefreshTimer.Elapsed += TimerElapsedEventHandler;
                mRefreshTimer.Start();
            }
        }

        /// <summary>
        /// Clearing the field also makes the handler's null check skip the re-arm, which ends the
        /// chain.
        /// </summary>
        private void StopRefreshTimer()
        {
            if (mRefreshTimer != null)
            {
                mRefreshTimer.Stop();
                mRefreshTimer.Elapsed -= TimerElapsedEventHandler;
                mRefreshTimer.Close();
                mRefreshTimer = null;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Only the general, application and device settings tabs are
        /// polled, and each refresh is skipped while its busy flag (or the application model's
        /// Synchronizing flag) shows that a previous one is still running. The network, channel
        /// mapping and remote core tabs are refreshed when they are activated, not here. With
        /// VisibleView null, the handler only re-arms.
        /// </summary>
        private void TimerElapsedEventHandler(object sender, ElapsedEventArgs e)
        {
            if (VisibleView == GeneralView)
            {
                if (!mUpdatingMemoryUsage)
                {
                    Dispatch(UpdateMemoryUsage);
                }
            }
            else if (VisibleView == ApplicationControlView)
            {
                if (!mApplicationsModel.Synchronizing)
                {
                    Dispatch(UpdateApplications);
                }
            }
            else if (VisibleView == DeviceSettingsView)
            {
                if (!mUpdatingDateAndTime)
                {
                    Dispatch(UpdateDateAndTime);
                }
            }

            if (mRefreshTimer != null)
            {
                // Setting Interval re-arms the one-shot timer; see StartRefreshTimer.
                mRefreshTimer.Interval = 1000;
            }
        }
        
        /// <summary>
        /// Publishes an error-level status message whose title is the view's title, or empty when
        /// the view is null. Publishing under mCleanupLock keeps it from running in the middle of
        /// Cleanup, which unsubscribes from the same event hub.
        /// </summary>
        private void PostStatusMessage(View view, string message)
        {
            var title = view != null ? view.Title : string.Empty;
            var pushMessage = new PluginStatusMessage(200, Name, title, Properties.Resources.ErrorLevelError, message, null);

            lock (mCleanupLock)
            {
                mHost.EventHubService.Publish(pushMessage);
            }
        }

        #endregion ipc operations

        #region control API operations

        /// <summary>
        /// Maps the kernel connection to connection info: USB uses hardware index and type, TCP
        /// uses the IP address, remote core uses the serialized config, and any other kind gives
        /// null. It disconnects first even when the info is null, so an unrecognized connection
        /// leaves the plugin disconnected. On success it captures the dispatcher, queries all
        /// device data, schedules the adapter query and starts the timer. If creating the
        /// connection or the client fails, it posts a single error message instead.
        /// </summary>
        public void Connect(IKernelConnection connection)
        {
            Control.IConnectionInfo connectionInfo = null;
            if (mViewModel != null)
            {
                var usbConnection = connection as IUsbConnection;
                var tcpConnection = connection as ITcpConnection;
                var remoteCoreConnection = connection as IRemoteCoreConnection;

                if (usbConnection != null)
                {
                    // USB connection
                    connectionInfo = new Control.IUsbConnectionInfo((uint)usbConnection.HwIndex, (uint)usbConnection.HwType);
                }
                else if (tcpConnection != null)
                {
                    // TCP connection
                    connectionInfo = new Control.INetworkConnectionInfo(tcpConnection.IpAddress);
                }
                else if (remoteCoreConnection != null)
                {
                    // Remote Core connection
                    connectionInfo = new Control.IInternetConnectionInfo(remoteCoreConnection.SerializedConfig);
                }
                
                Disconnect();

                if (connectionInfo != null)
                {
                    var proceedWithConnect = true;

                    // Because of short-circuit evaluation, IsConnected is only checked after the
                    // connection was created. A connection that exists but is not connected stays
                    // in mConnection until the next Disconnect releases it.
                    if (!ControlAPI.CreateControlServiceConnection(connectionInfo, out mConnection).Succeeded || !mConnection.IsConnected())
                    {
                        proceedWithConnect = false;
                    }
                    else if (!ControlAPI.CreateControlServiceClient(ref mConnection, out mClient).Succeeded)
                    {
                        proceedWithConnect = false;
                    }

                    if (proceedWithConnect)
                    {
                        // Connect runs on the UI thread, either from Initialize or through
                        // Dispatch in OnConnectionUpdate, so this captures the UI dispatcher that
                        // Dispatch and Delay rely on.
                        Dispatcher = Dispatcher.CurrentDispatcher;
                        // Each query posts its own failure message and does not stop the ones
                        // after it. UpdateHardwareInformation also passes the hardware type on to
                        // the channel mapping view model.
                        UpdateHostInformation();
                        UpdateVTPInformation();
                        UpdateHardwareInformation();
                        UpdateImageInformation();
                        UpdateOsInformation();
                        UpdateErtInformation();
                        UpdatePowerDownInformation();
                        UpdateHormInformation();
                        // Runs UpdateIpAdapters on this dispatcher 3000 ms later, rather than as
                        // part of the synchronous queries above.
                        Delay(UpdateIpAdapters, 3000);
                        StartRefreshTimer();
                        UpdateControlServiceClient();
                    }
                    else
                    {
                        PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageUpdateDeviceInfoFailure);
                    }
                }
            }
        }
        
        /// <summary>
        /// Hands over the client on a thread-pool thread, so whatever the view model's setter does
        /// runs off the UI thread. Nothing happens without both the view model and a client.
        /// </summary>
        public void UpdateControlServiceClient()
        {
            if (mChannelMappingViewModel == null || mClient == null) { return; }
            Task.Run(() => { mChannelMappingViewModel.ControlServiceClient = mClient; });
        }

        private static string CalculateVersionString(Version version)
        {
            //Unique point is the Build Number - > take Build Number and Revision not together the Revision
            var versionString = new StringBuilder();
            versionString.AppendFormat("{0}.{1}.{2}", version.Major, version.Minor, version.Build);

            // Don't show Revision anymore

            return versionString.ToString();
        }

        /// <summary>
        /// On the dispatcher's own thread, the action runs inline, so the caller sees it finish
        /// before Dispatch returns. From any other thread it is queued asynchronously, unless
        /// dispatcher shutdown has started. While Dispatcher is null the action is dropped.
        /// </summary>
        private void Dispatch(Action action)
        {
            if (Dispatcher != null)
            {
                if (Thread.CurrentThread.Equals(Dispatcher.Thread))
                {
                    // guarantees that calling dispatch with dispatcher's thread results in a seemingly synchronous call with regards to the function's execution flow
                    action();
                }
                else if (!Dispatcher.HasShutdownStarted)
                {
                    Dispatcher.BeginInvoke(action);
                }
            }
        }

        /// <summary>
        /// Uses a DispatcherTimer of the calling thread, so it must be called on a thread with a
        /// dispatcher. Each call creates its own timer, which fires once, stops itself and then
        /// runs the action through Invoke on that same dispatcher. For example,
        /// Delay(UpdateIpAdapters, 3000) runs the refresh once, roughly three seconds later.
        /// </summary>
        private void Delay(Action action, uint msDelay)
        {
            var timer = new DispatcherTimer(DispatcherPriority.Background);
            timer.Interval = TimeSpan.FromMilliseconds(msDelay);
            timer.Tick += (sender, args) =>
            {
                timer.Stop();
                timer.Dispatcher.Invoke(action);
                timer = null;
            };
            timer.Start();
        }

        /// <summary>
        /// The timer is stopped outside the lock. Under the lock the client is released before the
        /// connection it was created from, and the cached image, OS and hardware data are cleared.
        /// Values already shown in the view models are left as they are.
        /// </summary>
        public void Disconnect()
        {
            StopRefreshTimer();

            lock (mCleanupLock)
            {
                if (mClient != null)
                {
                    mClient.Release();
                    mClient = null;
                }

                if (mConnection != null)
                {
                    mConnection.Release();
                    mConnection = null;
                }

                mImageInfo = null;
                mOsInfo = null;
                mHwType = EnumVHardwareType.VNONE;
            }
        }

        /// <summary>
        /// Host callback when the connection changes. It goes through Dispatch, so before the first
        /// successful connect, while Dispatcher is still null, the update is dropped.
        /// </summary>
        public void OnConnectionUpdate(IKernelConnection connection)
        {
            Dispatch(() => { Connect(connection); });
        }

        /// <summary>
        /// Replaces null or empty text with the label "Unknown".
        /// </summary>
        private string ImageInfo(string info)
        {
            // Label for 'Unknown'
            return string.IsNullOrEmpty(info) ? "Unknown" : info;
        }

        /// <summary>
        /// Builds the VN88Core connection, labelled with the device host name, from the same kinds
        /// of kernel connection that Connect accepts: USB passes type and then index, TCP passes
        /// the IP and mVN88CorePort, and remote core passes the serialized config and "/VN88Core".
        /// Any other kind returns false without touching the connection manager.
        /// </summary>
        public bool SetActiveVN88CoreConnection(IKernelConnection connection)
        {
            var usbConnection = connection as IUsbConnection;
            var tcpConnection = connection as ITcpConnection;
            var remoteCoreConnection = connection as IRemoteCoreConnection;
            Connection activeConnection = null;

            if (usbConnection != null)
            {
                activeConnection = ConnectionFactory.CreateUsbConnection(mViewModel.HostName, (uint)usbConnection.HwType, (uint)usbConnection.HwIndex);
            }
            else if (tcpConnection != null)
            {
                activeConnection = ConnectionFactory.CreateTcpConnection(mViewModel.HostName, tcpConnection.IpAddress, mVN88CorePort);
            }
            else if (remoteCoreConnection != null)
            {
                activeConnection = ConnectionFactory.CreateRemoteCoreConnection(mViewModel.HostName, remoteCoreConnection.SerializedConfig, "/VN88Core");
            }

            if (activeConnection != null)
            {
                SimpleIoc.Default.GetInstance<IConnectionManager>().SetActiveConnection(activeConnection);
                return true;
            }

            return false;
        }

        private void ResetActiveVN88CoreConnection()
        {
            SimpleIoc.Default.GetInstance<IConnectionManager>().ResetActiveConnection();
        }

        /// <summary>
        /// Host name and device description are queried separately. Each failure posts its own
        /// message, and one failing does not keep the other from updating.
        /// </summary>
        public void UpdateHostInformation()
        {
            if (mClient == null || mViewModel == null) { return; }

            // Host name
            string hostName;
            if (mClient.GetHostName(out hostName).Succeeded)
            {
                mViewModel.HostName = hostName;
            }
            else
            {
                PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageQueryHostName);
            }

            // Device description
            string deviceDescription;
            if (mClient.GetDeviceDescription(out deviceDescription).Succeeded)
            {
                mViewModel.DeviceDescription = deviceDescription;
            }
            else
            {
                PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageQueryDeviceDescription);
            }
        }

        /// <summary>
        /// Returns false when not connected or when the write fails. On success the view model's
        /// DeviceDescription is not changed here.
        /// </summary>
        public bool UpdateDeviceDescriptionOnDevice(string newDeviceDescription)
        {
            if (mClient == null || mViewModel == null) { return false; }

            if (!mClient.SetDeviceDescription(newDeviceDescription).Succeeded)
            {
                PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageQueryDeviceDescription);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the library version is shown, formatted by CalculateVersionString. The platform
        /// driver version is read but not used.
        /// </summary>
        private void UpdateVTPInformation()
        {
            if (mClient == null || mViewModel == null) { return; }

            // API DLL and kernel version
            Version libDllVersion;
            Version platformDriverDllVersion;

            if (mClient.GetVtpVersionInformation(out libDllVersion, out platformDriverDllVersion).Succeeded)
            {
                mViewModel.VtpVersion = CalculateVersionString(libDllVersion);
            }
            else
            {
                PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageQueryVtpVersion);
            }
        }
        
        /// <summary>
        /// With no ParentWindow yet, it takes the Owner handle of the given window, which in
        /// Initialize is the host's window. Otherwise it makes sure the given window has a native
        /// handle, created without showing it, and uses that handle. ShowDialog relies on the
        /// second branch so that dialogs opened from inside a dialog are owned by that dialog.
        /// </summary>
        private void SetParentWindow(Window parentWindow)
        {
            var helper = new WindowInteropHelper(parentWindow);

            if (ParentWindow == null)
            {
                ParentWindow = new ParentWindow(helper.Owner);
            }
            else
            {
                helper.EnsureHandle();
                ParentWindow = new ParentWindow(helper.Handle);
            }
        }

        #endregion control API operations
        
        #region IFileIOService

        /// <summary>
        /// Copies the settings into a WinForms dialog owned by ParentWindow and returns the chosen
        /// path on OK. Cancel or any other result returns null.
        /// </summary>
        public string OpenFileLoadDialog(FileLoadSettings settings)
        {
            var dlg = new OpenFileDialog
            {
                CheckFileExists = settings.CheckFileExists,
                FileName = settings.InitialFileName,
                Filter = settings.Filter,
                FilterIndex = settings.FilterIndex,
                InitialDirectory = settings.InitialDirectory,
                Title = settings.Title
            };

            var dialogParent = ParentWindow;
            try
            {
                EnableWindow(dialogParent.Handle, false);
                if (dlg.ShowDialog(dialogParent) == DialogResult.OK)
                {
                    return dlg.FileName;
                }
            }
            finally
            {
                EnableWindow(dialogParent.Handle, true);
            }

            return null;
        }

        /// <summary>
        /// Open a file load dialog
        /// </summary>
        /// <param name="defaultPath"></param>
        /// <param name="fileExtension"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public string OpenFileLoadDialog(string defaultPath, string fileExtension, string filter)
        {
            // Maps defaultPath to the initial directory and passes the filter, then shows the
            // dialog through the settings overload above.
            var settings = new FileLoadSettings
            {
                InitialDirectory = defaultPath,
                Filter = filter
            };

            return OpenFileLoadDialog(settings);
        }

        /// <summary>
        /// Open a file save dialog.
        /// </summary>
        /// <param name="defaultPath"></param>
        /// <param name="fileExtension"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public string OpenFileSaveDialog(string defaultPath, string fileExtension, string filter)
        {
            // Here defaultPath becomes the preset file name, not a directory. The result is the
            // chosen path on OK, otherwise null.
            var dlg = new SaveFileDialog
            {
                DefaultExt = fileExtension,
                Filter = filter,
                FileName = defaultPath,
            };

            var dialogParent = ParentWindow;
            try
            {
                EnableWindow(dialogParent.Handle, false);
                if (dlg.ShowDialog(dialogParent) == DialogResult.OK)
                {
                    return dlg.FileName;
                }
            }
            finally
            {
                EnableWindow(dialogParent.Handle, true);
            }
            return null;
        }

        #endregion IFileIOService

        #region IWindowService

        /// <summary>
        /// When the window has no icon, it converts the 16-pixel plugin bitmap into a WPF
        /// BitmapSource through a GDI bitmap handle.
        /// </summary>
        private void SetDefaultIconIfMissing(Window window)
        {
            if (window.Icon == null)
            {
                window.Icon = Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.ToolPlatform_16.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }

        /// <summary>
        /// Makes the current parent the native owner of the window, disables that parent, and then
        /// makes the dialog itself the ParentWindow, so nested dialogs and message boxes attach to
        /// it. The finally block restores the previous parent and re-enables it, even if ShowDialog
        /// throws.
        /// </summary>
        public bool? ShowDialog(Window window)
        {
            bool? result;
            var dialogParent = ParentWindow;
            // The helper is not used again; setting Owner in the initializer is all it is for.
            var dialogOwnerHandleHelper = new WindowInteropHelper(window) { Owner = dialogParent.Handle };
            try
            {
                EnableWindow(dialogParent.Handle, false);
                SetDefaultIconIfMissing(window);
                SetParentWindow(window);
                result = window.ShowDialog();
            }
            finally
            {
                ParentWindow = dialogParent;
                EnableWindow(dialogParent.Handle, true);
            }

            return result;
        }

        /// <summary>
        /// Shows a dialog window through the window service; it closes as soon as its view model
        /// sets the dialog result that <paramref name="dialogResult"/> reads.
        /// </summary>
        internal static bool? ShowDialogUntilResult(Window dialog, System.ComponentModel.INotifyPropertyChanged viewModel, Func<bool?> dialogResult)
        {
            // The handler sets Window.DialogResult once the view model reports a "DialogResult"
            // change that has a value, and setting it on a modal window closes that window. The
            // handler is removed in finally, so the view model does not keep a reference to the
            // closed dialog. Showing goes through the service locator, which in this plugin
            // resolves to ShowDialog above.
            dialog.DataContext = viewModel;
            System.ComponentModel.PropertyChangedEventHandler closeOnResult = (sender, e) =>
            {
                // A change to a null result is ignored, so the view model can reset the value
                // without closing the dialog.
                if (e.PropertyName == "DialogResult" && dialogResult().HasValue)
                {
                    dialog.DialogResult = dialogResult();
                }
            };

            viewModel.PropertyChanged += closeOnResult;
            try
            {
                return ServiceLocator.Current.GetInstance<Services.IWindowService>().ShowDialog(dialog);
            }
            finally
            {
                viewModel.PropertyChanged -= closeOnResult;
            }
        }

        /// <summary>
        /// Maps WPF button and icon enums to their WinForms counterparts, shows the box owned by
        /// ParentWindow with that window disabled, and turns the result into true, false or null.
        /// </summary>
        public bool? ShowMessage(string caption, string messageBoxText, MessageBoxButton button, MessageBoxImage icon)
        {
            bool? result;

            MessageBoxButtons btns;
            // OK and any unlisted value both map to a single OK button.
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    btns = MessageBoxButtons.OKCancel;
                    break;
                case MessageBoxButton.YesNoCancel:
                    btns = MessageBoxButtons.YesNoCancel;
                    break;
                case MessageBoxButton.YesNo:
                    btns = MessageBoxButtons.YesNo;
                    break;
                default:
                    btns = MessageBoxButtons.OK;
                    break;
            }

            MessageBoxIcon iconType;
            // WPF's Warning and Error share the numeric values of Exclamation and Hand, so they
            // land in those cases. Information and Asterisk fall through to the default.
            switch (icon)
            {
                case MessageBoxImage.None:
                    iconType = System.Windows.Forms.MessageBoxIcon.None;
                    break;
                case MessageBoxImage.Hand:
                    iconType = System.Windows.Forms.MessageBoxIcon.Hand;
                    break;
                case MessageBoxImage.Question:
                    iconType = System.Windows.Forms.MessageBoxIcon.Question;
                    break;
                case MessageBoxImage.Exclamation:
                    iconType = System.Windows.Forms.MessageBoxIcon.Exclamation;
                    break;
                default:
                    iconType = System.Windows.Forms.MessageBoxIcon.Asterisk;
                    break;
            }

            DialogResult dialogResult;
            var dialogParent = ParentWindow;
            try
            {
                EnableWindow(dialogParent.Handle, false);
                dialogResult = MessageBox.Show(dialogParent, messageBoxText, caption, btns, iconType);
            }
            finally
            {
                EnableWindow(dialogParent.Handle, true);
            }

            // OK and Yes give true; Cancel, Abort and No give false; Retry, Ignore and None give
            // null.
            switch (dialogResult)
            {
                case DialogResult.OK:
                case DialogResult.Yes:
                    result = true;
                    break;

                case DialogResult.Cancel:
                case DialogResult.Abort:
                case DialogResult.No:
                    result = false;
                    break;

                default:
                    result = null;
                    break;
            }
            return result;
        }

        /// <summary>
        /// The window service exposes whichever window is the current owner, so during ShowDialog
        /// this is the dialog's handle.
        /// </summary>
        public IntPtr Handle => ParentWindow.Handle;
        #endregion IWindowService

        #region public functions

        /// <summary>
        /// Checks for a client on the caller's thread and then queries on a thread-pool task. The
        /// task checks again under mCleanupLock, because Disconnect may have cleared the client in
        /// between, and holding the lock keeps the client from being released during the call. The
        /// finally block clears the busy flag on every exit.
        /// </summary>
        public void UpdateMemoryUsage()
        {
            if (mClient == null || mViewModel == null) { return; }

            Task.Run(() =>
            {
                try
                {
                    if (mUpdatingMemoryUsage) { return; }

                    mUpdatingMemoryUsage = true;
                    lock (mCleanupLock)
                    {
                        if (mClient == null || mViewModel == null) { return; }

                        // Disk space information
                        Control.VDiskSpaceInfo diskSpaceInfo;
                        if (mClient.GetDiskSpaceInformation(out diskSpaceInfo).Succeeded)
                        {
                            mViewModel.SysPartMemTotal = diskSpaceInfo.SystemPartitionTotal;
                            mViewModel.DataPartMemTotal = diskSpaceInfo.DataPartitionTotal;
                            mViewModel.SysPartMemFree = diskSpaceInfo.SystemPartitionFree;
                            mViewModel.DataPartMemFree = diskSpaceInfo.DataPartitionFree;
                        }
                        else
                        {
                            PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageQueryDiskSpaceInfo);
                        }
                    }
                }
                finally
                {
                    mUpdatingMemoryUsage = false;
                }
            });
        }

        /// <summary>
        /// Follows the same task-and-lock pattern as UpdateMemoryUsage. The device time is shown as
        /// returned, using short date "d" and long time "T" in the current culture. The zone string
        /// uses the base offset, so daylight saving is not included: -3:30 becomes "UTC-03:30", +1
        /// hour "UTC+01:00", and zero "UTC+00:00". The yes/no label shows whether the zone supports
        /// daylight saving.
        /// </summary>
        public void UpdateDateAndTime()
        {
            if (mClient == null || mDeviceSettingsViewModel == null) { return; }

            Task.Run(() =>
            {
                try
                {
                    if (mUpdatingDateAndTime) { return; }

                    mUpdatingDateAndTime = true;
                    lock (mCleanupLock)
                    {
                        if (mClient == null || mDeviceSettingsViewModel == null) { return; }

                        // Remote date and time
                        DateTime utcOnDevice;
                        TimeZoneInfo timeZoneInfo;
                        if (mClient.GetDateAndTimeInformation(out utcOnDevice, out timeZoneInfo).Succeeded)
                        {
                            mDeviceSettingsViewModel.RemoteDate = utcOnDevice.ToString("d");
                            mDeviceSettingsViewModel.RemoteTime = utcOnDevice.ToString("T");
                            var baseOffset = timeZoneInfo.BaseUtcOffset;
                            var absoluteOffset = baseOffset.Duration();
                            mDeviceSettingsViewModel.RemoteTimeZone = $"UTC{(baseOffset.TotalMinutes < 0 ? "-" : "+")}{absoluteOffset.Hours:D2}:{absoluteOffset.Minutes:D2}";
                            mDeviceSettingsViewModel.RemoteAutoClockChange = timeZoneInfo.SupportsDaylightSavingTime
                                ? Properties.Resources.DeviceSettingsTabYesLabel
                                : Properties.Resources.DeviceSettingsTabNoLabel;
                        }
                        else
                        {
                            PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageQueryDateTimeInfo);
                        }
                    }
                }
                finally
                {
                    mUpdatingDateAndTime = false;
                }
            });
        }

        /// <summary>
        /// Sends this computer's current local time and local time zone to the device, with a wait
        /// cursor shown until the call returns.
        /// </summary>
        public void SyncDateAndTime()
        {
            if (mClient == null || mViewModel == null) { return; }

            using (new Services.WaitCursorService())
            {
                if (!mClient.SetDateAndTimeInformation(DateTime.Now, TimeZoneInfo.Local).Succeeded)
                {
                    PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageSetDateTime);
                    return;
                }
            }
        }

        /// <summary>
        /// Skipped once mImageInfo is set, until Disconnect clears it. Each empty field is shown as
        /// "Unknown", and that text is what the hardware switch in Initialize tries to parse as a
        /// version.
        /// </summary>
        public void UpdateImageInformation()
        {
            if (mClient == null || mViewModel == null || mImageInfo != null) { return; }

            if (mClient.GetImageInformation(out mImageInfo).Succeeded)
            {
                mViewModel.ImageType = ImageInfo(mImageInfo.ImageType);
                mViewModel.ImageSubType = ImageInfo(mImageInfo.ImageSubType);
                mViewModel.ImageVersion = ImageInfo(mImageInfo.ImageVersion);
            }
            else
            {
                PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageQueryImageInfo);
            }
        }

        /// <summary>
        /// The OS version text is shown with "Windows " in front of it, so a reported "X" appears
        /// as "Windows X".
        /// </summary>
        public void UpdateOsInformation()
        {
            if (mClient == null || mViewModel == null || mOsInfo != null) { return; }

            if (mClient.GetOperatingSystemInformation(out mOsInfo).Succeeded)
            {
                mViewModel.OsType = mOsInfo.OsType;
                mViewModel.OsVersion = "Windows " + mOsInfo.OsVersion;
            }
            else
            {
                PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageQueryOsInfo);
            }
        }

        /// <summary>
        /// Queried only while mHwType is VNONE. The out parameter writes straight into mHwType. The
        /// name shown comes from Enum.GetName, so VN8800 shows as "VN8800", and a value that is not
        /// a named member gives null.
        /// </summary>
        public void UpdateHardwareInformation()
        {
            if (mClient == null || mViewModel == null || mHwType != EnumVHardwareType.VNONE) { return; }

            // Hardware type
            uint serialNumber;
            uint articleNumber;

            if (mClient.GetHardwareInformation(out serialNumber, out articleNumber, out mHwType).Succeeded)
            {
                mViewModel.HwType = Enum.GetName(typeof(EnumVHardwareType), mHwType);
                mViewModel.SerialNumber = serialNumber;
                mViewModel.ArticleNumber = articleNumber;
                if (mChannelMappingViewModel != null) mChannelMappingViewModel.VectorHwType = mHwType;
            }
            else
            {
                PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageQueryHwInfo);
            }
        }

        /// <summary>
        /// Reads whether extended real time is supported and enabled. ToggleErtActive later decides
        /// which call to make from ErtEnabled.
        /// </summary>
        public void UpdateErtInformation()
        {
            if (mClient == null || mDeviceSettingsViewModel == null) { return; }

            bool isErtSupported;
            bool isErtEnabled;
            if (mClient.GetExtendedRealTimeInformation(out isErtSupported, out isErtEnabled).Succeeded)
            {
                mDeviceSettingsViewModel.ErtSupported = isErtSupported;
                mDeviceSettingsViewModel.ErtEnabled = isErtEnabled;
            }
            else
            {
                PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageQueryErtInfo);
            }
        }

        /// <summary>
        /// Sets the editable delay and the device's current delay to the same value.
        /// SetShutdownDelay copies the editable one into the device one only after a successful
        /// write.
        /// </summary>
        public void UpdatePowerDownInformation()
        {
            if (mClient == null || mDeviceSettingsViewModel == null) { return; }

            bool isPowerDownSupported;
            uint delayTime;
            if (mClient.GetPowerDownInformation(out isPowerDownSupported, out delayTime).Succeeded)
            {
                mDeviceSettingsViewModel.PowerDownSupported = isPowerDownSupported;
                mDeviceSettingsViewModel.PowerDownDelayTime = delayTime;
                mDeviceSettingsViewModel.DevicePowerDownDelayTime = delayTime;
            }
            else
            {
                PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageQueryPowerUpDownInfo);
            }
        }

        /// <summary>
        /// A successful query updates the shared HORM manager service, both device settings flags
        /// and the network model's copy of HormEnabled. The remote core settings are enabled only
        /// when the query succeeded and HORM is off; a failed query leaves the flag false and so
        /// disables them.
        /// </summary>
        public void UpdateHormInformation()
        {
            if (mClient == null || mDeviceSettingsViewModel == null || mIpModel == null) { return; }

            Control.VHormState hormState;
            var shouldControlIpAdapter = false;
            if (mClient.GetHormState(out hormState).Succeeded)
            {
                // make hormState public and manage HORM from all (sub)views
                var ewfHormService = ServiceLocator.Current.GetInstance<IEwfHormManagerService>();
                ewfHormService.UpdateHormState(hormState);

                // this property is true if the given device supports horm.
                mDeviceSettingsViewModel.DeviceHormSupported = hormState.HormSupported;
                // this property is true if the device is about to reboot in horm mode
                mDeviceSettingsViewModel.DeviceHormEnabled = hormState.HormEnabled;
                // we also need the horm mode for the ip settings
                mIpModel.DeviceHormEnabled = hormState.HormEnabled;

                shouldControlIpAdapter = !hormState.HormEnabled;
            }
            else
            {
                PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageQueryHormInfo);
            }

            if (mRemoteCoreSettingsModel != null)
            {
                mRemoteCoreSettingsModel.Enabled = shouldControlIpAdapter;
            }
        }

        /// <summary>
        /// The progress handler for querying ip adapters.
        /// </summary>
        /// <param name="progress">The progress between 0 and 100%</param>
        /// <param name="status">VTP return value as indicator for success or failure</param>
        /// <returns>The same status as passed before</returns>
        private EnumVtpResult GetIpAdapterProgressHandlerFunc(ushort progress, EnumVtpResult status)
        {
            // Intermediate progress that succeeded falls through both branches and is ignored. A
            // failure clears Synchronizing so the next UpdateIpAdapters can run. The status is
            // returned unchanged.
            if (!status.Succeeded)
            {
                if (mIpModel != null)
                {
                    mIpModel.Synchronizing = false;
                }

                PostStatusMessage(IpControlView, Properties.Resources.ErrorMessageQueryIpAdapterInfo);
            }
            else if (status.Succeeded && progress == 100)
            {
                // At 100 percent, the adapters are collected on the calling thread, while the DNS
                // queries and the model update are dispatched to the UI thread.
                if (mIpModel != null)
                {
                    // if we have got all dns servers we can add the entries to the UI
                    var adapters = new List<Control.INetworkAdapter>();
                    var adminSettingsSupported = false;

                    // If any adapter reports EthernetCSMACD, admin settings become supported,
                    // which overrides the flag Initialize set from the hardware type. For example,
                    // two adapters with one Ethernet among them give true, and none give false.
                    foreach (var adapter in mAdapters)
                    {
                        Control.VNetworkInterfaceType nwInterfaceType;
                        if (adapter.GetInterfaceType(out nwInterfaceType).Succeeded &&
                            nwInterfaceType == Control.VNetworkInterfaceType.EthernetCSMACD)
                        {
                            adminSettingsSupported = true;
                        }
                        adapters.Add(adapter);
                    }

                    Dispatch(() =>
                    {
                        // Rebuilds the DNS list in adapter order, using 0 where a query fails so
                        // the indexes stay aligned: adapters A and B with B failing give [dnsA,
                        // 0].
                        mDnsServersPerAdapters.Clear();

                        for (var i = 0; i < adapters.Count; ++i)
                        {
                            uint dnsServer;
                            if (mClient != null && mClient.GetAdapterDnsServer(adapters[i], out dnsServer).Succeeded)
                            {
                                mDnsServersPerAdapters.Add(dnsServer);
                            }
                            else
                            {
                                mDnsServersPerAdapters.Add(0);
                            }
                        }

                        // Synchronizing is cleared only after the model holds the new adapters.
                        mIpModel.SetAdapters(adapters, mDnsServersPerAdapters);
                        mIpModel.Synchronizing = false;

                        mDeviceSettingsViewModel.AdminSettingsSupported = adminSettingsSupported;
                    });
                }
            }
            return status;
        }

        /// <summary>
        /// The progress handler for setting ip adapters.
        /// </summary>
        /// <param name="progress">The progress between 0 and 100%</param>
        /// <param name="status">VTP return value as indicator for success or failure</param>
        /// <returns>The same status as passed before</returns>
        private EnumVtpResult SetIpAdapterProgressHandlerFunc(ushort progress, EnumVtpResult status)
        {
            // On completion or failure, Synchronizing is cleared before UpdateIpAdapters is
            // called. Without that, UpdateIpAdapters would return early and the tab would not show
            // the new settings.
            if (progress == 100 || !status.Succeeded)
            {
                if (!status.Succeeded)
                {
                    PostStatusMessage(IpControlView, Properties.Resources.ErrorMessageSetIpAdapter);
                }

                if (mIpModel != null)
                {
                    Dispatch(() =>
                    {
                        mIpModel.Synchronizing = false;
                        UpdateIpAdapters();
                    });
                }
            }
            return status;
        }

        /// <summary> 
        /// The progress handler for installing applications.
        /// </summary>
        /// <param name="progress">The progress between 0 and 100%</param>
        /// <param name="status">VTP return value as indicator for success or failure</param>
        /// <returns>The same status as passed before</returns>
        private EnumVtpResult AppInstallProgressHandlerFunc(ushort progress, EnumVtpResult status)
        {
            // While an install service exists, the progress value shown and tested comes from it
            // rather than straight from the device.
            if (mApplicationKernelService != null)
            {
                progress = mApplicationKernelService.HandleApplicationInstallProgress(progress);
            }

            // Completion or failure ends the add/remove state and releases the loader lock. Any
            // other value only moves the progress bar, on the UI thread.
            if (progress == 100 || !status.Succeeded)
            {
                if (!status.Succeeded)
                {
                    PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageInstallApplication);
                }

                Dispatch(StopApplicationAddOrRemove);
            }
            else
            {
                Dispatch(() => { mApplicationsModel.Progress = progress; });
            }

            return status;
        }

        /// <summary>
        /// The progress handler for application removal.
        /// </summary>
        /// <param name="progress">The progress between 0 and 100%</param>
        /// <param name="status">VTP return value as indicator for success or failure</param>
        /// <returns>The same status as passed before</returns>
        private EnumVtpResult AppUninstallProgressHandlerFunc(ushort progress, EnumVtpResult status)
        {
            // Same handling as the install handler, except that the progress value is used as
            // reported.
            if (progress == 100 || !status.Succeeded)
            {
                if (!status.Succeeded)
                {
                    PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageUninstallApplication);
                }

                Dispatch(StopApplicationAddOrRemove);
            }
            else
            {
                Dispatch(() => { mApplicationsModel.Progress = progress; });
            }

            return status;
        }

        /// <summary>
        /// Update IP adapters.
        /// </summary>
        public void UpdateIpAdapters()
        {
            // Setting Synchronizing blocks further calls until one of the progress handlers clears
            // it. The query runs asynchronously and its result arrives in
            // GetIpAdapterProgressHandlerFunc. Only a failure to start clears the flag here.
            if (mIpModel == null || mIpModel.Synchronizing || mClient == null) { return; }

            mIpModel.Synchronizing = true;

            // get all ip adapters and the ip progress is indicating progress in percentage and 
            // the driver/kernel warning/error information that was created while this action         
            if (!mClient.StartGetNetworkAdapterConfiguration(GetIpAdapterProgressHandler, out mAdapters).Succeeded)
            {
                mIpModel.Synchronizing = false;
                PostStatusMessage(IpControlView, Properties.Resources.ErrorMessageQueryIpAdapterInfo);
            }
        }

        /// <summary>
        /// Update Application config.
        /// </summary>
        public void UpdateApplicationConfig()
        {
            // Reads the application configuration and then the driver sync state through the
            // channel mapping view model.
            if (mChannelMappingViewModel == null || mClient == null) { return; }

            mChannelMappingViewModel.GetApplicationConfig();
            mChannelMappingViewModel.GetDriverSync();
        }

        /// <summary>
        /// Runs on the caller's thread, which is the UI thread when called from the timer through
        /// Dispatch. A failed query posts a message but still replaces the list: with appList null,
        /// the tab is set to an empty list. The finally block clears Synchronizing even if building
        /// a facade throws.
        /// </summary>
        public void UpdateApplications()
        {
            if (mApplicationsModel == null || mApplicationsModel.Synchronizing || mClient == null) { return; }

            mApplicationsModel.Synchronizing = true;

            try
            {
                Control.VtpApplicationList appList;
                if (!mClient.GetListOfInstalledApplications(out appList).Succeeded)
                {
                    PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageQueryInstalledApplications);
                }

                var applications = new List<ApplicationFacade>();
                if (appList != null)
                {
                    foreach (var application in appList)
                    {
                        // Hidden applications are not shown
                        if (application.IsHidden)
                        {
                            continue;
                        }
                        // Aliases of the executables that have a running process, with duplicates
                        // removed; the application counts as running if this list is not empty.
                        var activeExecutables =
                            (from pi in application.RemoteProcessInformationList where pi.IsRunning select pi.Executable.Alias).Distinct().ToList();

                        var isActive = application.IsActive;
                        var isRunning = activeExecutables.Any();
                        var isExclusive = application.IsExclusive;
                        // Removable only for the User or Removable partition. The type pattern
                        // fails when AppInstallPartition holds null, which makes the application
                        // not removable.
                        var isRemovable = application.AppInstallPartition is Control.VInstallationPartition partition &&
                                          (partition == Control.VInstallationPartition.User ||
                                           partition == Control.VInstallationPartition.Removable);

                        var hasPlugin = application.PluginInformation.Exists;
                        var correctVersion = GetCorrectVersionFromApp(application); // Falls back to the registry "Version" value when the version is 0.0.0.0
                        // Chooses the executable to preselect, trying in turn: SingleOrNull over
                        // the running aliases, then the alias that SingleOrNull picks among
                        // executables auto-started on activation, then, if the application has any
                        // executables, the selection that the existing facade with the same Id
                        // already had, the first running alias, the first available alias, or the
                        // empty string. An application without executables gets null.
                        var selectedExecutable = activeExecutables.SingleOrNull() ??
                            application.ListOfAvailableExecutables.SingleOrNull(ex => ex.StartOptions.AutoStartMode == Control.VAutostartMode.OnAppActivate)?.Alias ??
                            (application.ListOfAvailableExecutables.Any()
                                ? mApplicationsModel.Applications.FirstOrDefault(a => a.Id.Equals(application.ApplicationId))?.SelectedExecutable ??
                                  activeExecutables.FirstOrDefault() ??
                                  application.ListOfAvailableExecutables.FirstOrDefault()?.Alias ?? string.Empty
                                : null);

                        applications.Add(new ApplicationFacade(mApplicationsModel, application.ApplicationId, application.DisplayName, correctVersion, isActive, isRunning,
                            isExclusive, isRemovable, hasPlugin, application.ListOfAvailableExecutables, selectedExecutable));
                    }
                }

                // The whole collection is replaced, not merged with the old one.
                mApplicationsModel.Applications = applications;
            }
            finally
            {
                mApplicationsModel.Synchronizing = false;
            }
        }

        /// <summary>
        /// Runs the remote core view model's synchronize command, if that view model exists.
        /// </summary>
        public void UpdateRemoteCoreSettings()
        {
            if (mRemoteCoreSettingsModel != null)
            {
                mRemoteCoreSettingsModel.SynchronizeCommand.Execute(null);
            }
        }

        /// <summary>
        /// Toggle ERT (Extended Real Time mode on device side).
        /// </summary>
        public void ToggleErtActive()
        {
            // Calls the opposite of the current ErtEnabled value and shows a wait cursor for the
            // call. The view model's ERT flags are not re-read here.
            if (mClient == null || mDeviceSettingsViewModel == null) { return; }

            if (!mDeviceSettingsViewModel.ErtSupported) { return; } // should not happen because get deactivated on UI

            using (new Services.WaitCursorService())
            {
                var status = mDeviceSettingsViewModel.ErtEnabled ? mClient.DisableExtendedRealTime() : mClient.EnableExtendedRealTime();

                // then process failure code.
                if (!status.Succeeded)
                {
                    PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageToggleErt);
                }
            }
        }

        /// <summary>
        /// Writes the editable delay to the device. Only after success does the device-side value
        /// in the view model follow.
        /// </summary>
        public void SetShutdownDelay()
        {
            if (mClient == null || mDeviceSettingsViewModel == null) { return; }

            if (!mDeviceSettingsViewModel.PowerDownSupported) { return; } // should not happen because get deactivated on UI

            if (mClient.SetPowerDownTimeout(mDeviceSettingsViewModel.PowerDownDelayTime).Succeeded)
            {
                mDeviceSettingsViewModel.DevicePowerDownDelayTime = mDeviceSettingsViewModel.PowerDownDelayTime;
            }
            else
            {
                PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageSetShutdownDelay);
            }
        }

        /// <summary>
        /// The general tab stays disabled through the prompt and the reboot. After a successful
        /// reboot request it returns with the tab still disabled. Declining, a failed reboot or an
        /// exception re-enables it, and an exception is rethrown. The prompt names the device by
        /// its description, or by its host name when the description is empty.
        /// </summary>
        public void RestartDevice()
        {
            if (mClient == null || mViewModel == null) { return; }

            mViewModel.IsControlViewDisabled = true;
            try
            {
                // First prompt the user for confirmation
                string deviceDescription = string.IsNullOrEmpty(mViewModel.DeviceDescription) ? mViewModel.HostName : mViewModel.DeviceDescription;
                string message = String.Format(Properties.Resources.GeneralTabRestartDeviceQuery, deviceDescription);
                var result = ShowMessage(Properties.Resources.GeneralTabSectionTitleDeviceControl, message, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == true)
                {
                    if (mClient.RebootDevice().Succeeded)
                    {
                        return;
                    }
                    PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageRestartDevice);
                }
            }
            catch
            {
                mViewModel.IsControlViewDisabled = false;
                throw;
            }
            mViewModel.IsControlViewDisabled = false;
        }

        /// <summary>
        /// Passes the file name to the device call that saves the log files, and posts a message on
        /// failure.
        /// </summary>
        public void SaveReport(string filename)
        {
            if (mClient == null) { return; }

            if (!mClient.GetLogFiles(filename).Succeeded)
            {
                PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageSaveReport);
            }
        }
        #endregion public functions

        #region callback handler functions

        /// <summary>
        /// Reacts only to "HormSettings": HormEnabled chooses between enabling and disabling fast
        /// boot on the device. A failure posts a message, and the view models' HORM flags are not
        /// refreshed here.
        /// </summary>
        private void DeviceSettingsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HormSettings")
            {
                if (mDeviceSettingsViewModel.HormEnabled)
                {
                    // try to enable fast boot if hormSettings were activated - show error if something goes wrong
                    if (!mClient.EnableHorm().Succeeded)
                    {
                        PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageEnableFastBootMode);
                        return;
                    }
                }
                else
                {
                    // try to disable fast boot if hormSettings were deactivated - show error if something goes wrong
                    if (!mClient.DisableHorm().Succeeded)
                    {
                        PostStatusMessage(GeneralView, Properties.Resources.ErrorMessageDisableFastBootMode);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Property Changed for IPModel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IpModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Reacts only to "AdapterSettings". The DNS server is written first, and only for
            // adapters that accept a custom one; a DNS failure posts a message but the adapter
            // settings are still sent. Synchronizing stays set until
            // SetIpAdapterProgressHandlerFunc clears it, or is cleared here if the write cannot
            // start.
            if (e.PropertyName == "AdapterSettings")
            {
                mIpModel.Synchronizing = true;

                // first we have to set the dns server
                if (mIpModel.IsAdapterSuitableForCustomDnsServer && !mClient.SetAdapterDnsServer(mIpModel.SelectedNetworkAdapter, mIpModel.SelectedDnsServerIp).Succeeded)
                {
                    PostStatusMessage(IpControlView, Properties.Resources.ErrorMessageSetDnsServer);
                }

                // set ip settings of selected adapter and the ip progress is indicating progress in percentage and 
                // the driver/kernel warning/error information that was created while this action
                if (!mClient.StartSetNetworkAdapterConfiguration(mIpModel.SelectedNetworkAdapter, SetIpAdapterProgressHandler).Succeeded)
                {
                    mIpModel.Synchronizing = false;
                    PostStatusMessage(IpControlView, Properties.Resources.ErrorMessageSetIpAdapter);
                }
            }
        }

        /// <summary>
        /// Publishes the lock state to the host under this plugin's name; the Start and Stop
        /// methods below set it around installs and uninstalls.
        /// </summary>
        private void SetPluginLoaderLock(bool locked)
        {
            mHost.EventHubService.Publish(new PluginLoaderLockMessage(Name, locked));
        }

        private void StartApplicationAddOrRemove()
        {
            // Starts the add/remove state by taking the loader lock and showing the progress bar.
            SetPluginLoaderLock(true);
            mApplicationsModel.ShowDownloadProgress = true;
        }

        /// <summary>
        /// Stops the install or remove application service
        /// </summary>
        private void StopApplicationAddOrRemove()
        {
            // Undoes StartApplicationAddOrRemove and drops the install service. Several paths call
            // it: a failed start, a declined overwrite, an install error and the end reported by a
            // progress handler. It may therefore run more than once for one install.
            mApplicationsModel.ShowDownloadProgress = false;
            mApplicationKernelService = null;
            SetPluginLoaderLock(false);
        }

        /// <summary>
        /// The file dialog opens on the caller's thread, and the rest runs on a thread-pool task.
        /// The install service gets a callback that starts the device install on the UI thread, and
        /// a callback that asks whether to overwrite an installed version. An error message
        /// returned through the out parameter is posted and ends the add/remove state.
        /// </summary>
        private void AddApplication()
        {
            var selectedFile = OpenFileLoadDialog("", ".vtpapp", "VTP application|*.vtpapp");

            if (!string.IsNullOrEmpty(selectedFile))
            {
                Task.Run(() =>
                {
                    // The install service is built from the application list the tab currently
                    // shows.
                    mApplicationKernelService = new ApplicationKernelService(mApplicationsModel.Applications);

                    // allow adding only one application at a time
                    StartApplicationAddOrRemove();

                    // installs the application
                    string errorMessage;
                    mApplicationKernelService.AddApplication(selectedFile,

                        // callback function to start the installation on the kernel
                        info =>
                        {
                            Dispatch(() =>
                            {
                                if (!mClient.StartInstallAplication(info, AppInstallProgressHandler).Succeeded)
                                {
                                    PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageAppInstallation);
                                    StopApplicationAddOrRemove();
                                }
                            });
                        },

                        // confirmation of user request to overwrite installed application
                        (app, config) =>
                        {
                            bool? dialogResult = null;
                            // The worker thread blocks on this event until the UI thread has shown
                            // the message box and stored the answer. Only then does it read
                            // dialogResult. A "No" or a closed box also ends the add/remove state
                            // before the event is set.
                            var dispatchEvent = new AutoResetEvent(false);

                            Dispatch(() =>
                            {
                                dialogResult = ShowMessage(
                                    Properties.Resources.MessageBoxUpdateInstalledAppTitle,
                                    string.Format(Properties.Resources.MessageBoxUpdateInstalledAppContent, app.Name, app.Version, config.Version),
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question);

                                if (dialogResult == null || dialogResult.Value == false)
                                {
                                    StopApplicationAddOrRemove();
                                }

                                dispatchEvent.Set();
                            });
                            
                            dispatchEvent.WaitOne();

                            return dialogResult != null && dialogResult.Value;
                        }, out errorMessage);

                    // communicate any error
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        PostStatusMessage(ApplicationControlView, errorMessage);
                        StopApplicationAddOrRemove();
                    }
                });
            }
        }

        /// <summary>
        /// Asks for confirmation, then takes the loader lock and starts the uninstall on the
        /// device. Its end is reported through AppUninstallProgressHandlerFunc, and a failure to
        /// start releases the lock at once.
        /// </summary>
        private void RemoveApplication(Control.IVtpApplication app)
        {
            if (app != null)
            {
                var result = ShowMessage(
                    Properties.Resources.MessageBoxUninstallApplicationTitle, 
                    Properties.Resources.MessageBoxUninstallApplicationContent, 
                    MessageBoxButton.YesNo, 
                    MessageBoxImage.Warning);

                if (result == true)
                {
                    StartApplicationAddOrRemove();

                    if (!app.StartRemoteUninstall(AppUninstallProgressHandler).Succeeded)
                    {
                        PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageStartUninstallApplication);
                        StopApplicationAddOrRemove();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null without a message for a null facade. When the lookup by Id fails, it posts
        /// a message and returns whatever the call left in the out parameter.
        /// </summary>
        private Control.IVtpApplication GetVtpApplication(ApplicationFacade appFacade)
        {
            Control.IVtpApplication application = null;
            if (appFacade != null && !mClient.GetApplicationById(appFacade.Id, out application).Succeeded)
            {
                PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageApplicationInterface);
            }
            return application;
        }

        /// <summary>
        /// The sender is the facade whose remove action was used. Nothing happens when it cannot be
        /// resolved to a device application.
        /// </summary>
        private void RemoveApplication(object sender, EventArgs e)
        {
            var appFacade = sender as ApplicationFacade;
            var application = GetVtpApplication(appFacade);
            if (application != null)
            {
                RemoveApplication(application);
            }
        }

        /// <summary>
        /// An enabled application is deactivated. Otherwise, before activating, every active
        /// application is deactivated if either it or the target is exclusive: with A exclusive and
        /// active, activating a non-exclusive B deactivates A, while a non-exclusive active C
        /// stays. Activation is still tried when listing fails. After it succeeds, each executable
        /// set to start on activation is started, with empty arguments passed as null.
        /// </summary>
        private void EnableOrDisableApplication(object sender, EventArgs e)
        {
            var appFacade = sender as ApplicationFacade;
            var application = GetVtpApplication(appFacade);
            if (application != null && appFacade != null)
            {
                if (appFacade.Enabled)
                {
                    if (!application.Deactivate().Succeeded)
                    {
                        PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageDeactivateApplication);
                    }
                }
                else
                {
                    Control.VtpApplicationList appList;
                    if (mClient.GetListOfInstalledApplications(out appList).Succeeded && appList != null)
                    {
                        foreach (var app in appList)
                        {
                            if (app.IsActive)
                            {
                                if (appFacade.Exclusive || app.IsExclusive)
                                {
                                    if (!app.Deactivate().Succeeded)
                                    {
                                        PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageDeactivateApplication);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageQueryInstalledApplications);
                    }

                    if (application.Activate().Succeeded)
                    {
                        foreach (var executable in application.ListOfAvailableExecutables)
                        {
                            if (executable.StartOptions.AutoStartMode == Control.VAutostartMode.OnAppActivate)
                            {
                                var args = executable.StartOptions.CmdLineArgs;
                                if (string.IsNullOrEmpty(args))
                                {
                                    args = null; // remove empty arguments
                                }

                                Control.VAppProcessInformation processInfo;
                                if (!application.Start(executable.Alias, args, out processInfo).Succeeded)
                                {
                                    PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageStartApplication);
                                }
                            }
                        }
                    }
                    else
                    {
                        PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageActivateApplication);
                    }
                }
            }
        }

        /// <summary>
        /// A running application gets StopAll. Otherwise the selected executable is started with
        /// its configured command line, or null when there is none. An empty selection does
        /// nothing.
        /// </summary>
        private void StartOrStopApplication(object sender, EventArgs e)
        {
            var appFacade = sender as ApplicationFacade;
            var application = GetVtpApplication(appFacade);
            if (application != null && appFacade != null)
            {
                if (appFacade.Running)
                {
                    if (!application.StopAll().Succeeded)
                    {
                        PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageStopApplication);
                    }
                }
                else
                {
                    var executable = appFacade.SelectedExecutable;
                    if (!string.IsNullOrEmpty(executable))
                    {
                        string cmdArgs = null;
                        Control.VAppExecutableStartConfiguration startConfig;
                        if (application.GetStartOptions(executable, out startConfig).Succeeded)
                        {
                            if (!string.IsNullOrEmpty(startConfig.CmdLineArgs))
                            {
                                cmdArgs = startConfig.CmdLineArgs;
                            }
                        }

                        Control.VAppProcessInformation processInfo;
                        if (!application.Start(executable, cmdArgs, out processInfo).Succeeded)
                        {
                            PostStatusMessage(ApplicationControlView, Properties.Resources.ErrorMessageStartApplication);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If another executable is set to start on activation, it is first switched to manual, and
        /// only when that succeeds is the newly selected one made the autostart. A running
        /// application is then restarted on the new selection with the arguments from its start
        /// options.
        /// </summary>
        private void SwitchApplicationExecutable(object sender, EventArgs e)
        {
            var appFacade = sender as ApplicationFacade;
            var application = GetVtpApplication(appFacade);
            if (application != null && appFacade != null)
            {
                string executable = appFacade.SelectedExecutable;
                Control.VAppExecutableStartConfiguration newStartConfig;

                if (application.GetStartOptions(executable, out newStartConfig).Succeeded)
                {
                    var autoStartExecutable = application.ListOfAvailableExecutables.SingleOrNull(ex => ex.StartOptions.AutoStartMode == Control.VAutostartMode.OnAppActivate);

                    if (autoStartExecutable != null && executable != autoStartExecutable.Alias)
                    {
                        // Unselect current autostart executable
                        var autostartOption = autoStartExecutable.StartOptions;
                        autostartOption.AutoStartMode = Control.VAutostartMode.Manual;
                        if (application.ChangeRemoteStartBehavior(autoStartExecutable.Alias, autostartOption).Succeeded)
                        {
                            // set new autostart executable
                            newStartConfig.AutoStartMode = Control.VAutostartMode.OnAppActivate;
                            application.ChangeRemoteStartBehavior(executable, newStartConfig);
                        }
                    }
                }

                if (appFacade.Running)
                {
                    Control.VAppProcessInformation processInfo;
                    application.StopAllAndStart(executable, newStartConfig.CmdLineArgs, out processInfo);
                }
            }
        }

        private Version GetCorrectVersionFromApp(Control.IVtpApplication application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }

            if (application.ApplicationVersion == null)
            {
                return new Version(0, 0, 0, 0);
            }

            var applicationVersion = application.ApplicationVersion;

            if (!applicationVersion.Equals(new Version(0, 0, 0, 0))) //Get Version Information from VApplicationVersion
            {
                return applicationVersion;
            }

            Control.VRegistryValueList regValList = application.RegistryValueList;
            if (regValList == null)
            {
                return applicationVersion;
            }

            foreach (var reg in regValList)
            {
                Version newVersion;
                if (reg.Name.Equals("Version") && Version.TryParse(reg.Value, out newVersion))
                {
                    var newMajor = newVersion.Major;
                    var newMinor = newVersion.Minor;
                    var newBuild = newVersion.Build;
                    var newRevision = newVersion.Revision;

                    if (newMajor < 0) newMajor = 0;
                    if (newMinor < 0) newMinor = 0;
                    if (newBuild < 0) newBuild = 0;
                    if (newRevision < 0) newRevision = 0;
                    applicationVersion = new Version(newMajor, newMinor, newBuild, newRevision);
                }
            }


            return applicationVersion;
        }

        /// <summary>
        /// Only failed results are reported, with separate messages for setting and reading the
        /// driver state. Both are posted under the application tab's title.
        /// </summary>
        private void DriverSyncError(object sender, ChannelMappingViewModel.DriverSyncEventArgs e)
        {
            if (e.FunctionType == DriverFunctions.DriverStateSetter && !e.Result.Succeeded)
            {
                PostStatusMessage(ApplicationControlView, Properties.Resources.ChannelMappingErrorMessageSetUsbDriverStateFailed);
            }
            else if (e.FunctionType == DriverFunctions.DriverStateGetter && !e.Result.Succeeded)
            {
                PostStatusMessage(ApplicationControlView, Properties.Resources.ChannelMappingErrorMessageGetUsbDriverStateFailed);
            }
        }

        /// <summary>
        /// Posts the view model's own error text under the application tab's title.
        /// </summary>
        private void ChannelMappingError(object sender, ChannelMappingViewModel.ChannelMappingErrorHandlerEventArgs e)
        {
            PostStatusMessage(ApplicationControlView, e.ErrorMessage);
        }

        #endregion callback handler functions

        #region IPluginKernel

        /// <summary>
        /// Ignores its arguments and the execution status and reports success.
        /// </summary>
        public bool Execute(string arguments, IExecutionStatus executionStatus)
        {
            return true;
        }

        #endregion IPluginKernel

        #region properties

        public string Name { get; private set; }

        public IconSet IconSet { get; private set; }

        /// <summary>
        /// Null until Initialize has built the tab list.
        /// </summary>
        public IEnumerable<View> Views => mViews;

        public IAddIn AddIn => this;

        /// <seealso cref="Core.Logging.LoggerInitializer.CreateLogFolderPath(string)"/>
        /// <seealso cref="Core.Logging.LogWriterConfigurationBuilder.CreateVTPCoreLogWriterConfiguration(string)"/>
        /// <seealso cref="Core.Logging.LogWriterConfigurationBuilder.CreateSiLogWriterConfigurationWithLifecycleLogs(string)"/>
        internal static Core.Logging.Logger.ILogger InitLogging(bool includeConsoleOutput = true)
        {
            // The logger writes to a subfolder of LogDirectoryPath named after the prefix, in a
            // file named by GenerateUniqueTraceLogFileName, and older files are pruned with a
            // limit of 10. Any exception is written to the console and swallowed, leaving mLogger
            // as it was. With includeConsoleOutput, a console trace listener is added on each
            // call.
            try
            {
                var fileNamePrefix = "VTP.ControlPlugin";
                var logDirectory = Path.Combine(LogDirectoryPath, fileNamePrefix);
                var logFileInfo = new Core.Logging.Helper.LogFileInfo(GenerateUniqueTraceLogFileName(fileNamePrefix), logDirectory);
                var logWriterConfiguration = Core.Logging.LogWriterConfigurationBuilder.CreateVTPCoreLogWriterConfiguration(fileNamePrefix);

                mLogger = Core.Logging.LoggerBuilder.CreateThreadSafeLogger(logWriterConfiguration, logFileInfo, true, true);

                Core.Logging.Helper.LoggerUtil.DeleteOldLogFilesIfNecessary(logDirectory, mLogger, 10);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            if (includeConsoleOutput)
            {
                Trace.Listeners.Add(new ConsoleTraceListener());
            }

            return mLogger;
        }

        private static void CleanupLogging()
        {
            // The static field is cleared before disposal, so code that reads it afterwards sees
            // null instead of a disposed logger.
            var logger = mLogger;
            mLogger = null;
            (logger as IDisposable)?.Dispose();
        }

        public static string GenerateUniqueTraceLogFileName(string name)
        {
            // Produces the current local time in the pattern yyyyMMdd_HHmmssfff, followed by "_",
            // the name and "_Log". Because the pattern includes milliseconds, two calls at least a
            // millisecond apart get different names.
            return string.Format("{0:" + "yyyyMMdd_HHmmssfff" + @"}_{1}_Log", DateTime.Now, name);
        }

        /// <summary>
        /// A fixed subfolder of the current user's local application data folder.
        /// </summary>
        public static string LogDirectoryPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Vector");
        #endregion properties
    }
}
