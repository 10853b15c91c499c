/*
 * Backs the network settings view, which has two mostly separate halves: IPv4 settings for the
 * adapters the device reports, and WLAN mode, network list and hotspot handling through the WiFi
 * and Ethernet manager services. Adapter data arrives through SetAdapters, which replaces the
 * adapter list and reselects an adapter. Selecting an adapter copies its IPv4, DNS, status and
 * advanced values into editable string and flag properties; IsDirty compares these back against
 * the adapter and ApplySettings writes them to it. The WLAN half works through service callbacks
 * and marshals results to the UI thread with DispatcherHelper before touching bound collections.
 * While infrastructure mode is on, a single-shot three-second timer keeps polling the network
 * list, and device state callbacks and messenger notifications toggle the enabled, read-only and
 * synchronizing flags the view binds to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Timers;
using Vector.VTP.Control;
using Vector.VTP.Core.UI;
using Vector.VTP.ControlPlugin.Messages;
using Vector.VTP.ControlPlugin.Properties;
using Vector.VTP.ControlPlugin.Services;
using Vector.VTP.ControlPlugin.Services.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using CommonServiceLocator;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /// <summary>
    /// Viewmodel class that collects all network settings in a view. The network settings view is separated into the automatically (SelectedNetworkXXX) or 
    /// manually added adapters and the wireless LAN configuration.
    /// </summary>
    internal class NetworkSettingsViewModel : ViewModelBase, IDataErrorInfo, IDeviceStateListener
    {
        // Ownership and Sychronization
        private bool mEnabled;
        /// <summary>
        /// Raised together with IsNotReadOnly, which is derived from this flag.
        /// </summary>
        private bool mIsReadOnly;
        private bool mSynchronizing;

        // IDataErrorInfo Members
        private readonly Dictionary<string, string> mErrorDictionary = new Dictionary<string, string>();

        #region Construction
        /// <summary>
        /// Builds every command with its CanExecute predicate, then registers for device state
        /// callbacks and four messenger message types. Only fileIoService is checked for null; the
        /// other services are stored or used as given. Both mEnabled and mWlanEnabled start true,
        /// so the view counts as enabled before any device state arrives.
        /// </summary>
        public NetworkSettingsViewModel(IWiFiManagerService service, IEthernetManagerService ethernetManagerService, IDeviceStateService deviceStateService, IFileIOService fileIoService)
        {
            mEnabled = true;

            // Created signaled, so code waiting on Synchronized passes at once until Synchronizing
            // is set to true.
            Synchronized = new ManualResetEvent(true);
            ApplySettingsCommand = new RelayCommand(ApplySettings, CanApplySettings);
            // Revert is offered only while IsDirty finds a field that differs from the selected
            // adapter's stored configuration.
            RevertSettingsCommand = new RelayCommand(RevertSettings, IsDirty);

            mWlanEnabled = true;

            mService = service;
            mEthernetManagerService = ethernetManagerService;
            mFileIoService = fileIoService ?? throw new ArgumentNullException("fileIoService");

            MovePositionUpCommand = new RelayCommand(MovePositionUp, CanMovePositionUp);
            MovePositionDownCommand = new RelayCommand(MovePositionDown, CanMovePositionDown);
            EditConfigurationCommand = new RelayCommand<WiFiNetworkViewModel>(EditConfiguration);
            EditHotspotCommand = new RelayCommand(EditHotspotConfiguration);
            SetHotspotCommand = new RelayCommand<WiFiNetworkViewModel>(SetHotspotConfiguration);
            AddConfigurationCommand = new RelayCommand<WiFiNetworkViewModel>(AddConfiguration);
            // Only networks that already have a stored configuration can be removed.
            RemoveConfigurationCommand = new RelayCommand(RemoveConfiguration, () => SelectedNetwork != null && SelectedNetwork.Configured);
            LoadedCommand = new RelayCommand(Loaded);
            UnloadedCommand = new RelayCommand(Unloaded);
            // The command still needs a selected network, but that network may be unconfigured.
            ConfigureNetworkCommand = new RelayCommand(ConfigureNetwork, () => SelectedNetwork != null);
            AddClickCommand = new RelayCommand(AddClick);
            WlanApplySettingsCommand = new RelayCommand(WlanApplySettings, WlanCanApplySettings);
            WlanRevertSettingsCommand = new RelayCommand(WlanRevertSettings, CanRevertSettings);

            // After this call the service calls DeviceStateChanged on this instance; the
            // deviceStateService reference is not kept.
            deviceStateService.RegisterView(this);

            Messenger.Default.Register<DeviceConnectionMessage>(this, HandleDeviceConnectionMessage);
            Messenger.Default.Register<ConnectionNameChangedMessage>(this, HandleConnectionNameChangeMessage);
            // The two ServiceNotificationMessage registrations bind to the two
            // HandleServiceNotificationMessage overloads, chosen by the generic service type.
            Messenger.Default.Register<ServiceNotificationMessage<IWiFiManagerService>>(this, HandleServiceNotificationMessage);
            Messenger.Default.Register<ServiceNotificationMessage<IEthernetManagerService>>(this, HandleServiceNotificationMessage);
        }

        #endregion

        #region Public Properties

        private string IpToString(UInt32 ip)
        {
            byte[] rawIp = BitConverter.GetBytes(ip);
            return String.Join(".", rawIp);
        }

        private UInt32 StringToIp(string ipstr)
        {
            UInt32 ip = 0;
            try
            {
                ip = BitConverter.ToUInt32(IPAddress.Parse(ipstr).GetAddressBytes(), 0);
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch (Exception)
            {
            }
            return ip;
        }

        public int ButtonWidth { get { return ControlResizeForLocaleService.Instance.ButtonWidth; } }

        private bool mDeviceHormEnabled;

        public bool DeviceHormEnabled
        {
            // The getter returns the inverse of the stored flag: the view binds IsEnabled of the
            // IP settings to it, so they can be edited only while HORM is off on the device.
            get { return !mDeviceHormEnabled; }
            set { mDeviceHormEnabled = value; RaisePropertyChanged("DeviceHormEnabled"); }
        }

        private const uint cIpViewHelpId = 1002;

        public uint HelpId
        {
            get { return cIpViewHelpId; }
        }

        public ManualResetEvent Synchronized { get; private set; }

        #region IDataErrorInfo Members

        public string Error { get; private set; }

        /// <summary>
        /// WPF binding calls this for each validated property name. Only the four IPv4 fields are
        /// checked, and only while at least one adapter exists; any other name, or an empty adapter
        /// list, gives an empty error. Error holds just the message from the most recent call.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                Error = String.Empty;

                if (NetworkAdapters.Any())
                {
                    switch (columnName)
                    {
                        case "SelectedIpAddress":
                            Error = HasFormatError(SelectedIpAddress)
                                ? Resources.ErrorMessageInvalidIp
                                : string.Empty;
                            break;

                        case "SelectedSubnetMask":
                            Error = HasFormatError(SelectedSubnetMask)
                                ? Resources.ErrorMessageInvalidSubnetMask
                                : string.Empty;
                            break;

                        case "SelectedGateway":
                            // Gateway and DNS server may be left empty, but IP address and subnet
                            // mask may not.
                            Error = HasFormatError(SelectedGateway, true)
                                ? Resources.ErrorMessageInvalidGateway
                                : string.Empty;
                            break;

                        case "SelectedDnsServerAddress":
                            Error = HasFormatError(SelectedDnsServerAddress, true)
                                ? Resources.ErrorMessageInvalidDnsServer
                                : string.Empty;
                            break;
                    }
                }

                // Each validation is mirrored into mErrorDictionary with at most one entry per
                // field. If "SelectedIpAddress" fails twice, the second failure adds nothing; once
                // the field validates, its entry is removed, so IsValid can turn true again.
                if (String.IsNullOrEmpty(Error) && (mErrorDictionary.ContainsKey(columnName)))
                {
                    mErrorDictionary.Remove(columnName);
                }

                if (!String.IsNullOrEmpty(Error) && (mErrorDictionary.ContainsKey(columnName) == false))
                {
                    mErrorDictionary.Add(columnName, Error);
                }

                return Error;
            }
        }

        #endregion

        /// <summary>
        /// Set this to true, if you want to modify the data. After modifications have been done save/apply the settings by using the apply settings command.
        /// </summary>
        public bool Synchronizing
        {
            get { return mSynchronizing; }
            // Keeps the Synchronized event in step with the flag. True resets the event so threads
            // waiting on it block; false sets it and releases them. The event changes before the
            // notification is raised.
            set
            {
                mSynchronizing = value;
                if (mSynchronizing)
                {
                    Synchronized.Reset();
                }
                else
                {
                    Synchronized.Set();
                }
                RaisePropertyChanged("Synchronizing");
            }
        }

        /// <summary>
        /// Readonly flag that indicates the changeability of settings in the view.
        /// </summary>
        public bool Enabled
        {
            get { return mEnabled; }
            set
            {
                mEnabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        public bool IsReadOnly
        {
            get { return mIsReadOnly; }
            set
            {
                mIsReadOnly = value;
                RaisePropertyChanged("IsReadOnly");
                RaisePropertyChanged("IsNotReadOnly");
            }
        }

        /// <summary>
        /// Writes go through IsReadOnly, so both notifications fire either way.
        /// </summary>
        public bool IsNotReadOnly
        {
            get { return !IsReadOnly; }
            set { IsReadOnly = !value; }
        }

        public ObservableCollection<NetworkAdapter> NetworkAdapters
        {
            // Created lazily so bindings and the Any() check in the indexer never see null.
            get { return mNetworkAdapters ?? (mNetworkAdapters = new ObservableCollection<NetworkAdapter>()); }
            private set
            {
                mNetworkAdapters = value;
                RaisePropertyChanged("NetworkAdapters");
            }
        }

        public bool AdvancedSettingsVisible
        {
            get { return mAdvancedSettingsVisible; }
            set
            {
                mAdvancedSettingsVisible = value;
                RaisePropertyChanged("AdvancedSettingsVisible");
            }
        }

        /// <summary>
        /// Built once, on the first read, with two entries: Disabled and Enabled. The first read
        /// also assigns SelectedInterruptModeration through its setter. If an adapter with advanced
        /// parameters is selected at that moment, Disabled is applied to it.
        /// </summary>
        public ObservableCollection<InterruptModeration> InterruptModerations
        {
            get
            {
                if (mInterruptModerations == null)
                {
                    var interruptModerationOff = new InterruptModeration(VInterruptModerationState.Disabled);
                    var interruptModerationOn = new InterruptModeration(VInterruptModerationState.Enabled);
                    SelectedInterruptModeration = interruptModerationOff;
                    mInterruptModerations = new ObservableCollection<InterruptModeration>
                                            {
                                                interruptModerationOff,
                                                interruptModerationOn
                                            };
                }
                return mInterruptModerations;
            }
            private set
            {
                mInterruptModerations = value;
                RaisePropertyChanged("InterruptModerations");
            }
        }

        public InterruptModeration SelectedInterruptModeration
        {
            get { return mSelectedInterruptModeration; }
            // Besides storing the choice, the setter pushes it to the selected adapter's advanced
            // parameters when they can be obtained. A state other than Disabled or Enabled matches
            // no case and sends nothing. AdapterSettings is raised only when parameters were
            // obtained.
            set
            {
                mSelectedInterruptModeration = value;
                RaisePropertyChanged("SelectedInterruptModeration");
                IAdvancedNetworkParameters advancedNetworkParameters;
                
                if ((mSelectedNetworkAdapter != null) && mSelectedNetworkAdapter.GetAdvancedNetworkParameters(out advancedNetworkParameters).Succeeded)
                {
                    switch (mSelectedInterruptModeration.InterruptModerationState)
                    {
                        case VInterruptModerationState.Disabled:
                            advancedNetworkParameters.DisableInterruptModeration();
                            break;

                        case VInterruptModerationState.Enabled:
                            advancedNetworkParameters.EnableInterruptModeration();
                            break;
                    }

                    RaisePropertyChanged("AdapterSettings");
                }
            }
        }

        public ObservableCollection<MaximumTransmissionUnit> MaximumTransmissionUnits
        {
            get
            {
                // Built once, on the first read, with three sizes. Assigning the 1500-byte entry
                // through its setter applies that size to a selected adapter at that moment, the
                // same way the InterruptModerations getter applies Disabled.
                if (mMaximumTransmissionUnits == null)
                {
                    var mtu1500 = new MaximumTransmissionUnit(VMtuSize.Bytes1500);
                    var mtu4074 = new MaximumTransmissionUnit(VMtuSize.Bytes4074);
                    var mtu9000 = new MaximumTransmissionUnit(VMtuSize.Bytes9000);

                    SelectedMaximumTransmissionUnit = mtu1500;

                    mMaximumTransmissionUnits = new ObservableCollection<MaximumTransmissionUnit>
                    {
                        mtu1500,
                        mtu4074,
                        mtu9000
                    };
                }

                return mMaximumTransmissionUnits;
            }
            private set
            {
                mMaximumTransmissionUnits = value;
                RaisePropertyChanged("MaximumTransmissionUnits");
            }
        }

        public MaximumTransmissionUnit SelectedMaximumTransmissionUnit
        {
            get { return mSelectedMaximumTransmissionUnit; }
            set
            {
                mSelectedMaximumTransmissionUnit = value;
                RaisePropertyChanged("SelectedMaximumTransmissionUnit");

                IAdvancedNetworkParameters advancedNetworkParameters;

                if ((mSelectedNetworkAdapter != null) && mSelectedNetworkAdapter.GetAdvancedNetworkParameters(out advancedNetworkParameters).Succeeded)
                {
                    // The size is copied into a local because the call takes it by ref; anything
                    // the call writes back lands in the local, not in the selected entry.
                    VMtuSize mtuSize = mSelectedMaximumTransmissionUnit.MtuSize;
                    advancedNetworkParameters.SetMaximumTransmissionUnitSize(ref mtuSize);
                    RaisePropertyChanged("AdapterSettings");
                }
            }
        }

        /// <summary>
        /// Holds one DNS server value per adapter, in the same order as the list passed to
        /// SetAdapters. RevertSettings and IsDirty index it with mSelectedNetworkAdapterIndex. A
        /// value of 0 stands for no fixed server, which SelectedDhcp and ApplySettings treat as
        /// automatic DNS.
        /// </summary>
        public List<UInt32> DnsServersPerAdapters
        {
            get { return mDnsServerPerAdapter ?? (mDnsServerPerAdapter = new List<UInt32>()); }
            private set
            {
                mDnsServerPerAdapter = value;
                RaisePropertyChanged("DnsServersPerAdapters");
            }
        }

        public NetworkAdapter SelectedNetworkAdapter
        {
            get { return mSelectedNetworkAdapter; }
            // The order of steps matters. The index must be set before RevertSettings reads the
            // per-adapter DNS list. The suitability check must run before RevertSettings branches
            // on it.
            set
            {
                mSelectedNetworkAdapter = value;
                // IndexOf searches the field directly and gives -1 for null or for an adapter not
                // in the current list. RevertSettings returns early for null before using the
                // index.
                mSelectedNetworkAdapterIndex = mNetworkAdapters.IndexOf(value);
                WlanVisible = mSelectedNetworkAdapter != null && mSelectedNetworkAdapter.InterfaceType == VNetworkInterfaceType.WlanIEEE80211;
                CheckIfCurrentAdapterIsSuitableForCustomDnsServers();
                RevertSettings();
                UpdateAdapterInformation();
                // Hidden first. UpdateAdvancedSettings shows them again only for Ethernet adapters
                // whose interrupt moderation and MTU both read back as known values.
                AdvancedSettingsVisible = false;
                if (mSelectedNetworkAdapter != null && mSelectedNetworkAdapter.InterfaceType == VNetworkInterfaceType.EthernetCSMACD)
                {
                    UpdateAdvancedSettings();
                }
                RaisePropertyChanged("SelectedNetworkAdapter");
            }
        }

        public bool IsAdapterSuitableForCustomDnsServer
        {
            get { return mIsAdapterSuitableForCustomDnsServer; }
            set
            {
                mIsAdapterSuitableForCustomDnsServer = value;
                RaisePropertyChanged("IsAdapterSuitableForCustomDnsServer");
            }
        }

        /// <summary>
        /// Raises no change notification. It holds the DNS value treated as stored for the adapter,
        /// which IsDirty compares with the parsed SelectedDnsServerAddress.
        /// </summary>
        public UInt32 SelectedDnsServerIp
        {
            get { return mSelectedDnsServerIp; }
            set
            {
                mSelectedDnsServerIp = value;
            }
        }

        public string SelectedIpAddress
        {
            get { return mSelectedIpAddress; }
            set
            {
                mSelectedIpAddress = value;
                RaisePropertyChanged("SelectedIpAddress");
            }
        }

        public string SelectedSubnetMask
        {
            get { return mSelectedSubnetMask; }
            set
            {
                mSelectedSubnetMask = value;
                RaisePropertyChanged("SelectedSubnetMask");
            }
        }

        public string SelectedGateway
        {
            get { return mSelectedGateway; }
            set
            {
                mSelectedGateway = value;
                RaisePropertyChanged("SelectedGateway");
            }
        }

        public bool SelectedDhcp
        {
            get { return mSelectedDhcp; }
            // Switching DHCP on picks automatic DNS only when no fixed server is stored. For
            // example, with mSelectedDnsServerIp 0 it becomes automatic, and with any nonzero
            // value it stays manual. Switching DHCP off always forces manual DNS.
            set
            {
                mSelectedDhcp = value;
                if (mSelectedDhcp)
                {
                    SelectedAutomaticDNSServer = (mSelectedDnsServerIp == 0);
                }
                else
                {
                    SelectedAutomaticDNSServer = false;
                }
                RaisePropertyChanged("SelectedDhcp");
                RaisePropertyChanged("SelectedNotDhcp");
            }
        }

        /// <summary>
        /// Inverse view of SelectedDhcp, so that radio buttons can bind to each option.
        /// </summary>
        public bool SelectedNotDhcp
        {
            get { return !SelectedDhcp; }
            set { SelectedDhcp = !value; }
        }

        public bool SelectedAutomaticDNSServer
        {
            get { return mSelectedAutomaticDNSServer; }
            // Also notifies SelectedManualDNSServer, which is derived from this flag.
            set
            {
                mSelectedAutomaticDNSServer = value;
                RaisePropertyChanged("SelectedAutomaticDNSServer");
                RaisePropertyChanged("SelectedManualDNSServer");
            }
        }

        public bool SelectedManualDNSServer
        {
            get { return !SelectedAutomaticDNSServer; }
            set { SelectedAutomaticDNSServer = !value; }
        }

        public string SelectedDnsServerAddress
        {
            get { return mSelectedDnsServerAddress; }
            set
            {
                mSelectedDnsServerAddress = value;
                RaisePropertyChanged("SelectedDnsServerAddress");
            }
        }

        public RelayCommand ApplySettingsCommand { get; private set; }
        public RelayCommand RevertSettingsCommand { get; private set; }


        #endregion

        #region Private Methods

        /// <summary>
        /// Method to set adapters sent by the device.
        /// </summary>
        /// <param name="adapters">adapters detected by device</param>
        /// <param name="dnsSeverPerAdapter">dns adapter per adapter</param>
        public void SetAdapters(IEnumerable<INetworkAdapter> adapters, List<UInt32> dnsSeverPerAdapter)
        {
            // Replaced first so that the DNS lookups below, and those in RevertSettings during
            // reselection, use the new list. The DNS list is assumed to match the adapter list by
            // position.
            DnsServersPerAdapters = dnsSeverPerAdapter;
            // Every adapter is wrapped in a new NetworkAdapter, so the old selection cannot be
            // found by reference. It is matched by Description instead.
            ObservableCollection<NetworkAdapter> newNetworkAdapters = new ObservableCollection<NetworkAdapter>(adapters.Select(a => new NetworkAdapter(a)));
            NetworkAdapter newSelectedNetworkAdapter = null;
            uint newSelectedDnsServerIp = 0;

            // retain the selected network adapter, if possible
            if (SelectedNetworkAdapter != null)
            {
                Int32 index = 0;
                // ReSharper disable once LoopCanBeConvertedToQuery
                foreach (var adapter in newNetworkAdapters)
                {
                    // The first adapter with an equal Description wins. If the old selection was
                    // "X" and "X" is now at position 2, the new selection is that adapter and its
                    // DNS value is the one at position 2.
                    if (SelectedNetworkAdapter.Description.Equals(adapter.Description))
                    {
                        newSelectedNetworkAdapter = adapter;
                        newSelectedDnsServerIp = DnsServersPerAdapters[index];
                        break;
                    }
                    index++;
                }
            }

            if (newSelectedNetworkAdapter == null)
            {
                // Falls back to the first adapter, or to null for an empty list. The DNS value at
                // position 0 is used only if the DNS list has entries.
                newSelectedNetworkAdapter = newNetworkAdapters.FirstOrDefault();

                if (DnsServersPerAdapters.Count > 0)
                {
                    newSelectedDnsServerIp = DnsServersPerAdapters[0];                    
                }
            }

            // assign new adapters
            NetworkAdapters = newNetworkAdapters;
            // Assigned after NetworkAdapters is replaced, because the setter looks the adapter up
            // in the new list and then reloads every editable field from it.
            SelectedNetworkAdapter = newSelectedNetworkAdapter;
            // Set last so it overrides the value RevertSettings stored during the selection above.
            SelectedDnsServerIp = newSelectedDnsServerIp;
        }

        /// <summary>
        /// IsValid reads the error dictionary that binding validation fills, so Apply stays
        /// disabled while any bound field reports an error, even if values changed.
        /// </summary>
        private bool CanApplySettings()
        {
            return IsValid() && IsDirty();
        }

        /// <summary>
        /// Check, if the selected NetWorkAdapter is capable of using a custom dns server
        /// </summary>
        private void CheckIfCurrentAdapterIsSuitableForCustomDnsServers()
        {
            // No selection means no custom DNS. Otherwise only adapters whose description contains
            // "(ERT)" are excluded.
            if (mSelectedNetworkAdapter == null)
            {
                IsAdapterSuitableForCustomDnsServer = false;
                return;
            }

            IsAdapterSuitableForCustomDnsServer = !mSelectedNetworkAdapter.Description.Contains("(ERT)");
        }

        /// <summary>
        /// Revert input fields from currently selected network adapter.
        /// </summary>
        private void RevertSettings()
        {
            // With no adapter the fields fall back to empty text, DHCP off and automatic DNS.
            if (mSelectedNetworkAdapter == null)
            {
                SelectedIpAddress = string.Empty;
                SelectedSubnetMask = string.Empty;
                SelectedGateway = string.Empty;
                SelectedDhcp = false;
                SelectedAutomaticDNSServer = true;
                SelectedDnsServerAddress = string.Empty;
                return;
            }

            VIpv4Config ipv4Config;
            // If the configuration cannot be read, the three address fields keep their previous
            // text.
            if (mSelectedNetworkAdapter.GetIpv4Config(out ipv4Config).Succeeded)
            {
                SelectedIpAddress = IpToString(ipv4Config.Ipv4Address);
                SelectedSubnetMask = IpToString(ipv4Config.Ipv4Netmask);
                SelectedGateway = IpToString(ipv4Config.Ipv4Gateway);
            }

            // Suitable adapters take their DNS value from the per-adapter list. Unsuitable ones
            // get 0 and automatic DNS.
            if (IsAdapterSuitableForCustomDnsServer)
            {
                SelectedDnsServerIp = DnsServersPerAdapters[mSelectedNetworkAdapterIndex];
            }
            else
            {
                SelectedDnsServerIp = 0;
                SelectedAutomaticDNSServer = true;
                SelectedDnsServerAddress = string.Empty;
            }
            SelectedDnsServerAddress = IpToString(mSelectedDnsServerIp);
            // Set last because the SelectedDhcp setter reads mSelectedDnsServerIp to choose
            // automatic or manual DNS. For example, DHCP on with a stored server 0 selects
            // automatic.
            SelectedDhcp = ipv4Config.DhcpEnabled;
        }

        #region network adapter information

        /// <summary>
        /// Takes the eight bytes of the value, most significant first, as two-digit hex and drops
        /// the first six characters, which are the top two bytes and their separators. For example,
        /// 0x0000AABBCCDDEEFF becomes "AA-BB-CC-DD-EE-FF".
        /// </summary>
        public static string MacToString(UInt64 macAddress)
        {
            return String.Join("-", BitConverter.GetBytes(macAddress).Reverse().Select(b => b.ToString("X2"))).Substring(6);
        }

        /// <summary>
        /// Any state other than Disconnected or Connected maps to the unknown text.
        /// </summary>
        public string ConnectionStateToString(VNetworkConnectionState connectionState)
        {
            switch (connectionState)
            {
                case VNetworkConnectionState.Disconnected:
                    return Resources.NetworkSettingsTabPhysicalAddressTextDisconnected;
                case VNetworkConnectionState.Connected:
                    return Resources.NetworkSettingsTabPhysicalAddressTextConnected;
            }
            return Resources.NetworkSettingsTabPhysicalAddressTextUnknown;
        }

        /// <summary>
        /// Revert network adapter information from currently selected network adapter.
        /// </summary>
        private void UpdateAdapterInformation()
        {
            // With no adapter, both status fields are cleared. If reading the connection state
            // fails, the unknown text is shown. If the advanced parameters cannot be obtained, the
            // MAC address keeps its previous text.
            if (mSelectedNetworkAdapter == null)
            {
                SelectedMacAddress = string.Empty;
                SelectedConnectionState = string.Empty;
                return;
            }

            VNetworkConnectionState connectionState;
            if (SelectedNetworkAdapter.GetConnectionState(out connectionState).Succeeded)
            {
                SelectedConnectionState = ConnectionStateToString(connectionState);
            }
            else
            {
                SelectedConnectionState = Resources.NetworkSettingsTabPhysicalAddressTextUnknown;
            }

            IAdvancedNetworkParameters advancedNetworkParameters;
            if (SelectedNetworkAdapter.GetAdvancedNetworkParameters(out advancedNetworkParameters).Succeeded)
            {
                UInt64 macAddress;
                if (advancedNetworkParameters.GetMacAddress(out macAddress).Succeeded)
                {
                    SelectedMacAddress = MacToString(macAddress);
                }
                else
                {
                    SelectedMacAddress = string.Empty;
                }
            }
        }

        /// <summary>
        /// Revert advanced settings information from currently selected network adapter.
        /// </summary>
        private void UpdateAdvancedSettings()
        {
            // Writes the backing fields directly, so the setters do not push the values just read
            // back to the adapter. Both notifications are raised in every case so the view rereads
            // its selections. Single needs exactly one matching entry in the lists the getters
            // build.
            IAdvancedNetworkParameters advancedNetworkParameters;
            if (!(SelectedNetworkAdapter == null) && SelectedNetworkAdapter.GetAdvancedNetworkParameters(out advancedNetworkParameters).Succeeded)
            {
                VInterruptModerationState currentInterruptModeationState;
                VMtuSize currentMtuSize;
                if (advancedNetworkParameters.GetInterruptModerationState(out currentInterruptModeationState).Succeeded && advancedNetworkParameters.GetMaximumTransmissionUnitSize(out currentMtuSize).Succeeded && (!currentInterruptModeationState.Equals(VInterruptModerationState.Unknown) && !currentMtuSize.Equals(VMtuSize.Unknown)))
                {
                    mSelectedInterruptModeration = InterruptModerations.Single(x => x.InterruptModerationState == currentInterruptModeationState);
                    mSelectedMaximumTransmissionUnit = MaximumTransmissionUnits.Single(x => x.MtuSize == currentMtuSize);
                    AdvancedSettingsVisible = true;
                }
            }
            RaisePropertyChanged("SelectedInterruptModeration");
            RaisePropertyChanged("SelectedMaximumTransmissionUnit");
        }

        #endregion

        /// <summary>
        /// Apply input fields to current network adapter.
        /// </summary>
        private void ApplySettings()
        {
            // Only the IPv4 part goes to the adapter. Text is converted with StringToIp, and Apply
            // is enabled only when validation passed. The DNS choice is recorded in
            // SelectedDnsServerIp, which lets IsDirty report clean again afterwards.
            VIpv4Config selectedAdapterSettings = new VIpv4Config
                                                  {
                                                      Ipv4Address = StringToIp(SelectedIpAddress),
                                                      Ipv4Netmask = StringToIp(SelectedSubnetMask),
                                                      Ipv4Gateway = StringToIp(SelectedGateway),
                                                      DhcpEnabled = SelectedDhcp
                                                  };

            mSelectedNetworkAdapter.SetIpv4Config(selectedAdapterSettings);
            // Automatic DNS, or a manual choice with an empty address, is stored as 0.
            if (SelectedAutomaticDNSServer)
            {
                SelectedDnsServerIp = 0;
            }
            else
            {
                SelectedDnsServerIp = String.IsNullOrEmpty(SelectedDnsServerAddress) ? 0 : StringToIp(SelectedDnsServerAddress);
            }
            RaisePropertyChanged("AdapterSettings");
        }

        /// <summary>
        /// check if data was modified but not committed yet.
        /// </summary>
        /// <returns>true, if data was modified and is ready to be committed</returns>
        public bool IsDirty()
        {
            VIpv4Config ipv4Config;
            if (SelectedNetworkAdapter != null && SelectedNetworkAdapter.GetIpv4Config(out ipv4Config).Succeeded)
            {
                // DNS counts as manual when DHCP is off, or when DHCP is on but a nonzero server
                // is stored. For example, DHCP on with 0 stored expects automatic DNS.
                bool manualDnsServer = !ipv4Config.DhcpEnabled || DnsServersPerAdapters[mSelectedNetworkAdapterIndex] != 0;
                if (SelectedDhcp != ipv4Config.DhcpEnabled) return true;
                if (SelectedManualDNSServer != manualDnsServer) return true;

                if (StringToIp(SelectedIpAddress) != ipv4Config.Ipv4Address) return true;
                if (StringToIp(SelectedSubnetMask) != ipv4Config.Ipv4Netmask) return true;
                if (StringToIp(SelectedGateway) != ipv4Config.Ipv4Gateway) return true;
                // Compared against SelectedDnsServerIp instead of the adapter, because
                // ApplySettings records the DNS choice only there.
                if (StringToIp(SelectedDnsServerAddress) != SelectedDnsServerIp) return true;
            }
            return false;
        }

        #region Validation Methods

        /// <summary>
        /// Check, if a given fields data has a format error. This function is feeded by the IDataErrorInfo interface.
        /// </summary>
        /// <param name="value">field to investigate</param>
        /// <param name="allowEmpty">if this is true, an empty field is accepted as correctly formatted</param>
        /// <returns>true, if there is a format error</returns>
        private bool HasFormatError(string value, bool allowEmpty = false)
        {
            // Empty text passes only when allowEmpty is set. Any other text passes only if
            // DialogHelper.IsIpAddress accepts it.
            if ((allowEmpty) && String.IsNullOrEmpty(value))
            {
                return false;
            }

            if (!String.IsNullOrEmpty(value) && DialogHelper.IsIpAddress(value))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when the last validation of every bound field left no entry in the error
        /// dictionary.
        /// </summary>
        public bool IsValid()
        {
            return mErrorDictionary.Count == 0;
        }

        #endregion

        #endregion

        #region Network Adapter Member

        // Network Adapter Information
        private bool mSelectedDhcp;
        private bool mSelectedAutomaticDNSServer;
        private bool mIsAdapterSuitableForCustomDnsServer;
        private string mSelectedIpAddress;
        private string mSelectedSubnetMask;
        private string mSelectedGateway;
        private UInt32 mSelectedDnsServerIp;
        private string mSelectedDnsServerAddress;
        private ObservableCollection<NetworkAdapter> mNetworkAdapters;
        private List<UInt32> mDnsServerPerAdapter;
        private NetworkAdapter mSelectedNetworkAdapter;
        /// <summary>
        /// Position of the selected adapter in NetworkAdapters, or -1. It indexes
        /// DnsServersPerAdapters.
        /// </summary>
        private Int32 mSelectedNetworkAdapterIndex;

        // Network Adapter Status Information
        private string mSelectedMacAddress;
        private string mSelectedConnectionState;

        // Advanced Settings Information
        private bool mAdvancedSettingsVisible;
        private ObservableCollection<InterruptModeration> mInterruptModerations;
        private InterruptModeration mSelectedInterruptModeration;
        private ObservableCollection<MaximumTransmissionUnit> mMaximumTransmissionUnits;
        private MaximumTransmissionUnit mSelectedMaximumTransmissionUnit;

        #region UI Information

        public string SelectedMacAddress
        {
            get { return mSelectedMacAddress; }
            private set
            {
                mSelectedMacAddress = value;
                RaisePropertyChanged("SelectedMacAddress");
            }
        }

        public string SelectedConnectionState
        {
            get { return mSelectedConnectionState; }
            set
            {
                mSelectedConnectionState = value;
                RaisePropertyChanged("SelectedConnectionState");
            }
        }


        #endregion

        #endregion

        #region Wireless LAN Member

        // Wireless Lan Information
        private bool mWlanVisible;
        private bool mWlanEnabled;
        private bool mWlanIsReadOnly;
        private bool mWlanSynchronizing;
        /// <summary>
        /// The IP settings shown in the WLAN part. It is either built from the device's WiFi
        /// adapter settings, the shared hotspot facade, or null when WiFi is off.
        /// </summary>
        private NetworkAdapterFacade mWlanSelectedNetworkAdapter;
        private NetworkAdapterFacade mHotspotNetworkAdapter;
        private ObservableCollection<WiFiNetworkViewModel> mNetworks;
        private readonly IWiFiManagerService mService;
        private readonly IEthernetManagerService mEthernetManagerService;
        private WiFiNetworkViewModel mSelectedNetwork;
        private WiFiNetworkViewModel mHotspotNetwork;
        /// <summary>
        /// Single-shot polling timer for the network list. It is non-null only while polling is
        /// active.
        /// </summary>
        private System.Timers.Timer mRefreshTimer;
        private bool mSynchronizingIp;
        private bool mInfrastructureModeEnabled;
        private bool mHotspotModeEnabled;
        private bool mHotspotModeAllowed;
        /// <summary>
        /// Device name from the connection messages, used as the default SSID for a new hotspot.
        /// </summary>
        private string mDevice;
        private bool mIPSettingEnabled;
        private readonly IFileIOService mFileIoService;

        public ObservableCollection<WiFiNetworkViewModel> Networks
        {
            get { return mNetworks ?? (mNetworks = new ObservableCollection<WiFiNetworkViewModel>()); }
            set
            {
                mNetworks = value;
                RaisePropertyChanged("Networks");
            }
        }

        public NetworkAdapterFacade WlanSelectedNetworkAdapter
        {
            get { return mWlanSelectedNetworkAdapter; }
            set
            {
                mWlanSelectedNetworkAdapter = value;
                RaisePropertyChanged("WlanSelectedNetworkAdapter");
            }
        }

        /// <summary>
        /// Created once and reused whenever hotspot mode is active, so its edit state persists
        /// across mode switches.
        /// </summary>
        private NetworkAdapterFacade HotspotNetworkAdapter =>
            mHotspotNetworkAdapter ?? (mHotspotNetworkAdapter = new NetworkAdapterFacade("WLAN Hotspot", IpConfigurationType.DHCP, "192.168.173.1", "255.255.255.0", ""));

        public bool WlanVisible
        {
            get { return mWlanVisible; }
            set
            {
                mWlanVisible = value;
                RaisePropertyChanged("WlanVisible");
            }
        }

        public bool WlanEnabled
        {
            get { return mWlanEnabled; }
            set
            {
                mWlanEnabled = value;
                RaisePropertyChanged("WlanEnabled");
            }
        }

        public bool WlanIsReadOnly
        {
            get { return mWlanIsReadOnly; }
            set
            {
                mWlanIsReadOnly = value;
                RaisePropertyChanged("WlanIsReadOnly");
                RaisePropertyChanged("WlanIsNotReadOnly");
            }
        }

        /// <summary>
        /// Derived from mWlanIsReadOnly; WlanIsReadOnly raises its notification.
        /// </summary>
        public bool WlanIsNotReadOnly
        {
            get { return !mWlanIsReadOnly; }
        }

        public bool WlanSynchronizing
        {
            get { return mWlanSynchronizing; }
            private set
            {
                mWlanSynchronizing = value;
                RaisePropertyChanged("WlanSynchronizing");
            }
        }

        public bool SynchronizingIp
        {
            get { return mSynchronizingIp; }
            private set
            {
                mSynchronizingIp = value;
                RaisePropertyChanged("SynchronizingIp");
            }
        }

        public bool InfrastructureModeEnabled
        {
            get { return mInfrastructureModeEnabled; }
            // The two WiFi modes exclude each other. Turning one on clears the other's backing
            // field directly, so the other setter does not run and send a second mode request.
            // Turning both off leads SetWiFiModeAsync into its None branch.
            set
            {
                // Rebinding the same value returns here without sending another mode request to
                // the device.
                if (mInfrastructureModeEnabled == value)
                {
                    return;
                }

                mInfrastructureModeEnabled = value;

                if (mInfrastructureModeEnabled)
                {
                    mHotspotModeEnabled = false;
                    RaisePropertyChanged("HotspotModeEnabled");
                }
                SetWiFiModeAsync();
                RaisePropertyChanged("InfrastructureModeEnabled");
                RaisePropertyChanged("WiFiEnabled");
            }
        }

        public bool HotspotModeEnabled
        {
            get { return mHotspotModeEnabled; }
            // Mirror of InfrastructureModeEnabled. It additionally notifies
            // HotspotModeEnabledAndAllowed, which depends on this flag.
            set
            {
                if (mHotspotModeEnabled == value)
                {
                    return;
                }

                mHotspotModeEnabled = value;

                if (mHotspotModeEnabled)
                {
                    mInfrastructureModeEnabled = false;
                    RaisePropertyChanged("InfrastructureModeEnabled");
                }
                SetWiFiModeAsync();
                RaisePropertyChanged("HotspotModeEnabled");
                RaisePropertyChanged("HotspotModeEnabledAndAllowed");
                RaisePropertyChanged("WiFiEnabled");
            }
        }

        public bool WiFiEnabled
        {
            // True in either mode. The mode setters raise its notification.
            get { return InfrastructureModeEnabled || HotspotModeEnabled; }
        }

        public bool IPSettingEnabled
        {
            get { return mIPSettingEnabled; }
            private set
            {
                mIPSettingEnabled = value;
                RaisePropertyChanged("IPSettingEnabled");
            }
        }

        public bool HotspotModeEnabledAndAllowed
        {
            get { return HotspotModeEnabled && HotspotModeAllowed; }
        }

        public bool HotspotModeAllowed
        {
            get { return mHotspotModeAllowed; }
            private set
            {
                mHotspotModeAllowed = value;
                RaisePropertyChanged("HotspotModeAllowed");
                RaisePropertyChanged("HotspotModeEnabledAndAllowed");
            }
        }

        public WiFiNetworkViewModel SelectedNetwork
        {
            get { return mSelectedNetwork; }
            set
            {
                // Re-evaluates the four commands whose predicates read SelectedNetwork.
                mSelectedNetwork = value;
                RaisePropertyChanged("SelectedNetwork");
                MovePositionDownCommand.RaiseCanExecuteChanged();
                MovePositionUpCommand.RaiseCanExecuteChanged();
                RemoveConfigurationCommand.RaiseCanExecuteChanged();
                ConfigureNetworkCommand.RaiseCanExecuteChanged();
            }
        }

        public WiFiNetworkViewModel HotspotNetwork
        {
            get { return mHotspotNetwork; }
            set
            {
                mHotspotNetwork = value;
                RaisePropertyChanged("HotspotNetwork");
            }
        }

        public RelayCommand MovePositionUpCommand { get; private set; }

        public RelayCommand MovePositionDownCommand { get; private set; }

        public RelayCommand RemoveConfigurationCommand { get; private set; }

        public RelayCommand<WiFiNetworkViewModel> EditConfigurationCommand { get; private set; }

        public RelayCommand EditHotspotCommand { get; private set; }

        public RelayCommand<WiFiNetworkViewModel> AddConfigurationCommand { get; private set; }

        public RelayCommand LoadedCommand { get; private set; }

        public RelayCommand ConfigureNetworkCommand { get; private set; }

        public RelayCommand AddClickCommand { get; private set; }

        public RelayCommand UnloadedCommand { get; private set; }

        public RelayCommand WlanApplySettingsCommand { get; private set; }

        public RelayCommand WlanRevertSettingsCommand { get; private set; }
        
        public RelayCommand<WiFiNetworkViewModel> SetHotspotCommand { get; private set; }

        #endregion

        #region Wireless Member

        /// <summary>
        /// Opens the edit dialog for a new network preset to WPA2-PSK. Only a confirmed dialog runs
        /// AddConfigurationCommand.
        /// </summary>
        private void AddClick()
        {
            WiFiNetworkViewModel newViewModel = new WiFiNetworkViewModel(mFileIoService)
                                                {
                                                    Security = VTPModule.WiFiSecurityType.WiFiSecurityTypeWpa2Psk
                                                };
            OpenEditWindow(newViewModel, AddConfigurationCommand);
        }

        private void ConfigureNetwork()
        {
            // Edits a clone so a cancelled dialog leaves the listed entry unchanged.
            WiFiNetworkViewModel currentViewModel = (WiFiNetworkViewModel) SelectedNetwork.Clone();
            OpenEditWindow(currentViewModel, EditConfigurationCommand);
        }

        /// <summary>
        /// Resolves the window service under a fresh GUID key so each dialog gets its own instance,
        /// and unregisters that key once the dialog closes. Only a true dialog result runs the
        /// command with the edited view model; false or null does nothing.
        /// </summary>
        private void OpenEditWindow(WiFiNetworkViewModel viewModel, RelayCommand<WiFiNetworkViewModel> command)
        {
            var guid = Guid.NewGuid().ToString();
            var dialogResult = ServiceLocator.Current.GetInstance<IWiFiEditWindowService>(guid).ShowDialog(viewModel);
            SimpleIoc.Default.Unregister<IWiFiEditWindowService>(guid);
            if (dialogResult != null && (bool) dialogResult)
            {
                command.Execute(viewModel);
            }
        }

        private bool CanRevertSettings()
        {
            // Revert needs a dirty WLAN facade and a writable device mode. Apply additionally
            // requires the facade to validate.
            return WlanSelectedNetworkAdapter != null && WlanSelectedNetworkAdapter.IsDirty && !WlanIsReadOnly;
        }

        private void WlanRevertSettings()
        {
            WlanSelectedNetworkAdapter.ResetSettings();
        }

        private bool WlanCanApplySettings()
        {
            return WlanSelectedNetworkAdapter != null && WlanSelectedNetworkAdapter.IsDirty && WlanSelectedNetworkAdapter.IsValid() && !WlanIsReadOnly;
        }

        /// <summary>
        /// Sends the facade's values to the device as AdapterSettings, with DHCP enabled when the
        /// configuration type is DHCP. A non-OK status leaves the facade uncommitted.
        /// </summary>
        private void WlanApplySettings()
        {
            if (WlanSelectedNetworkAdapter != null)
            {
                AdapterSettings settings = new AdapterSettings
                                           {
                                               Address = WlanSelectedNetworkAdapter.IpAddress,
                                               Gateway = WlanSelectedNetworkAdapter.Gateway,
                                               Subnet = WlanSelectedNetworkAdapter.SubnetMask,
                                               EnableDHCP = WlanSelectedNetworkAdapter.ConfigurationType == IpConfigurationType.DHCP
                                           };
                mEthernetManagerService.SetWiFiAdapterSettings(settings, status =>
                {
                    if (status == (int) VResults.OK)
                    {
                        WlanSelectedNetworkAdapter.CommitChanges();
                        // Both predicates read IsDirty, so they are re-evaluated after the commit.
                        // CheckBeginInvokeOnUI runs this directly when already on the UI thread
                        // and posts it otherwise.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            WlanApplySettingsCommand.RaiseCanExecuteChanged();
                            WlanRevertSettingsCommand.RaiseCanExecuteChanged();
                        });
                    }
                });
            }
        }

        private void Loaded()
        {
            // Nothing is fetched while WLAN is disabled, for example after the device
            // disconnected.
            if (WlanEnabled)
            {
                RefreshHotspotConnectionAsync();
                RefreshNetworkListAsync();
            }
        }

        private void Unloaded()
        {
            // Stops network polling when the view goes away. The next Loaded starts it again.
            StopNetworkRefresh();
        }

        /// <summary>
        /// Moving down needs a selected, configured network that is not last, with a configured one
        /// directly below. This keeps configured networks above unconfigured ones. The null check
        /// short-circuits before the index is used.
        /// </summary>
        private bool CanMovePositionDown()
        {
            var index = Networks.IndexOf(SelectedNetwork);
            return SelectedNetwork != null &&
                   Networks.IndexOf(SelectedNetwork) != Networks.Count - 1 &&
                   SelectedNetwork.Configured &&
                   Networks[index + 1].Configured;
        }

        /// <summary>
        /// Any configured network except the first can move up. The one above is configured because
        /// the list is sorted with configured networks first.
        /// </summary>
        private bool CanMovePositionUp()
        {
            return SelectedNetwork != null &&
                   Networks.IndexOf(SelectedNetwork) != 0 &&
                   SelectedNetwork.Configured;
        }

        /// <summary>
        /// An unconfigured network being configured is inserted at position 1: every configured
        /// entry's OrderId is incremented, and the network moves to the top of the list and is
        /// selected. The configuration is then sent with the first call whose security group
        /// matches; the return keeps the second call from also running.
        /// </summary>
        private void EditConfiguration(WiFiNetworkViewModel configurationViewModel)
        {
            bool prioritize = false;
            if (!configurationViewModel.Configured)
            {
                // Set it to the prioritized network position (1) 
                prioritize = true;
                foreach (var network in Networks)
                {
                    // Unconfigured entries have no OrderId and stay unnumbered.
                    if (network.OrderId != null)
                    {
                        network.OrderId = network.OrderId + 1;
                    }
                }
                configurationViewModel.Configured = true;
                configurationViewModel.OrderId = 1;
            }

            if (prioritize)
            {
                int oldIndex = Networks.IndexOf(configurationViewModel);
                Networks.RemoveAt(oldIndex);
                Networks.Insert(0, configurationViewModel);
                SelectedNetwork = configurationViewModel;
            }

            // Group 1 sends the passphrase-based configuration, including the access-point flag.
            // Group 2 sends profile and credential files through CreateConfiguration2.
            if (configurationViewModel.IsWiFiSecurityTypeGroup1)
            {
                VTPModule.WiFiConfiguration newConfiguration = new VTPModule.WiFiConfiguration
                                                               {
                                                                   AutoConnect = configurationViewModel.AutoConnect,
                                                                   SSID = configurationViewModel.SSID,
                                                                   ConfigId = configurationViewModel.SSID,
                                                                   SecurityType = configurationViewModel.Security,
                                                                   Passphrase = configurationViewModel.Password,
                                                                   EncryptionType = configurationViewModel.Encryption,
                                                                   IsAccessPoint = configurationViewModel.IsHotspotConnection
                                                               };
                mService.SetWiFiConfiguration(newConfiguration);
                return;
            }

            if (configurationViewModel.IsWiFiSecurityTypeGroup2)
            {
                VTPModule.WiFiConfiguration2 newConfiguration = CreateConfiguration2(configurationViewModel);
                mService.SetWiFiConfiguration2(newConfiguration);
            }
        }

        /// <summary>
        /// Edits a clone of the current hotspot configuration. When none has been read yet, it
        /// starts from the device name as SSID with WPA2-PSK and a single user.
        /// </summary>
        private void EditHotspotConfiguration()
        {
            if (HotspotNetwork != null)
            {
                WiFiNetworkViewModel currentViewModel = (WiFiNetworkViewModel) HotspotNetwork.Clone();
                OpenEditWindow(currentViewModel, SetHotspotCommand);
            }
            else
            {
                OpenEditWindow(new WiFiNetworkViewModel(mFileIoService)
                {
                    SSID = mDevice,
                    IsHotspotConnection = true,
                    Security = VTPModule.WiFiSecurityType.WiFiSecurityTypeWpa2Psk,
                    MultiUserEnabled = false
                }, SetHotspotCommand);
            }
        }

        /// <summary>
        /// Sends name, user limit, frequency and channel, with the password passed separately. On
        /// an OK status the hotspot state is read back from the device.
        /// </summary>
        private void SetHotspotConfiguration(WiFiNetworkViewModel configurationViewModel)
        {
            VTPModule.WiFiHotspotConfiguration configuration = new VTPModule.WiFiHotspotConfiguration
                                                               {
                                                                   Name = configurationViewModel.SSID,
                                                                   MaxUser = configurationViewModel.MaxHotspotUser,
                                                                   Frequency = configurationViewModel.Frequency,
                                                                   Channel = configurationViewModel.Channel
                                                               };
            mService.SetHotspotConfiguration(configuration, configurationViewModel.Password, status =>
            {
                if (status == (int) VResults.OK)
                {
                    RefreshHotspotConnectionAsync();
                }
            });
        }

        /// <summary>
        /// Sends the device the mode implied by the two flags and updates local state to match.
        /// Infrastructure mode also reloads adapter settings and starts polling. Hotspot mode asks
        /// the device which mode it is in before switching the view to the hotspot adapter. None
        /// clears the list and stops polling.
        /// </summary>
        private void SetWiFiModeAsync()
        {
            if (mInfrastructureModeEnabled)
            {
                // RefreshSettingsAsync returns early unless infrastructure mode is set, which it
                // is in this branch.
                RefreshSettingsAsync();
                mService.SetWiFiMode(VTPModule.WiFiMode.Infrastructure, status => RefreshHotspotConnectionAsync());
                RefreshNetworkListAsync();
                if (HotspotNetwork != null)
                {
                    HotspotNetwork.ConnectionStatus = VTPModule.WiFiConnectionStatus.WiFiConnectionStatusDisconnected;
                }
            }
            else
            {
                if (mHotspotModeEnabled)
                {
                    mService.SetWiFiMode(VTPModule.WiFiMode.AccessPoint);
                    // The mode is queried after the AccessPoint request is sent. The view switches
                    // to the hotspot facade only if the device reports AccessPoint; otherwise a
                    // warning status message is sent. Either way the hotspot state is refreshed.
                    mService.GetWiFiMode((status, mode) =>
                    {
                        if (mode == VTPModule.WiFiMode.AccessPoint)
                        {
                            WlanSelectedNetworkAdapter = HotspotNetworkAdapter;
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                // The network list is a bound collection, so it is cleared on the
                                // UI thread.
                                Networks.Clear();
                            });
                            StopNetworkRefresh();
                        }
                        else
                        {
                            Messenger.Default.Send(new StatusMessage(mService, 6, Resources.ErrorLevelWarning,
                                                                     Resources.ErrormessageWifiAccessPointContent, Resources.ScriptConfigurator_16));
                        }

                        RefreshHotspotConnectionAsync();
                    });
                }
                else
                {
                    // Both modes off: the WLAN IP area is emptied, polling stops, and the device
                    // is set to no WiFi mode.
                    WlanSelectedNetworkAdapter = null;
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        Networks.Clear();
                    });
                    StopNetworkRefresh();
                    mService.SetWiFiMode(VTPModule.WiFiMode.None, status => RefreshHotspotConnectionAsync());
                    if (HotspotNetwork != null)
                    {
                        HotspotNetwork.ConnectionStatus = VTPModule.WiFiConnectionStatus.WiFiConnectionStatusDisconnected;
                    }
                }
            }
        }

        /// <summary>
        /// Setting the timer to null matters in two ways. The next RefreshNetworkListAsync creates
        /// a new timer, and a poll still in flight finds null and does not restart polling.
        /// </summary>
        private void StopNetworkRefresh()
        {
            if (mRefreshTimer != null)
            {
                mRefreshTimer.Stop();
                mRefreshTimer.Close();
                mRefreshTimer.Dispose();
                mRefreshTimer = null;
            }
        }

        private void AddConfiguration(WiFiNetworkViewModel configurationViewModel)
        {
            // The new network takes position 1 and every existing entry shifts down by one. For
            // entries with a null OrderId, null + 1 stays null, so unconfigured networks remain
            // unnumbered.
            configurationViewModel.OrderId = 1;
            configurationViewModel.Configured = true;
            foreach (var network in Networks)
            {
                network.OrderId = network.OrderId + 1;
            }

            Networks.Insert(0, configurationViewModel);

            if (configurationViewModel.IsWiFiSecurityTypeGroup1)
            {
                VTPModule.WiFiConfiguration newConfiguration = new VTPModule.WiFiConfiguration
                                                               {
                                                                   AutoConnect = configurationViewModel.AutoConnect,
                                                                   SSID = configurationViewModel.SSID,
                                                                   ConfigId = configurationViewModel.SSID,
                                                                   SecurityType = configurationViewModel.Security,
                                                                   Passphrase = configurationViewModel.Password,
                                                                   EncryptionType = configurationViewModel.Encryption
                                                               };
                mService.SetWiFiConfiguration(newConfiguration);
                return;
            }

            if (configurationViewModel.IsWiFiSecurityTypeGroup2)
            {
                VTPModule.WiFiConfiguration2 newConfiguration = CreateConfiguration2(configurationViewModel);
                mService.SetWiFiConfiguration2(newConfiguration);
            }
        }

        /// <summary>
        /// A network still in range stays listed but loses its configuration. One out of range is
        /// removed, and the selection moves to the entry now at its index, or to the last entry.
        /// The remaining configured networks are then renumbered and sorted before the device is
        /// told to remove the profile by SSID.
        /// </summary>
        private void RemoveConfiguration()
        {
            // remove whole network if not in range
            string selectedProfileName = SelectedNetwork.SSID;
            if (SelectedNetwork.Available)
            {
                SelectedNetwork.Configured = false;
                SelectedNetwork.OrderId = null;
            }
            else
            {
                int index = Networks.IndexOf(SelectedNetwork);
                Networks.RemoveAt(index);
                if (Networks.Count > 0)
                {
                    if (index < Networks.Count)
                    {
                        SelectedNetwork = Networks[index];
                    }
                    else
                    {
                        SelectedNetwork = Networks[Networks.Count - 1];
                    }
                }
            }

            // Renumbers the configured entries consecutively from 1. For example, OrderIds 1, 2, 3
            // with 2 removed become 1, 2.
            UInt32 value = 1;
            foreach (var network in Networks)
            {
                if (network.Configured)
                {
                    network.OrderId = value++;
                }
            }

            // Configured entries sort first, because false orders before true, then by OrderId.
            // This replaces the collection instance.
            Networks = new ObservableCollection<WiFiNetworkViewModel>(Networks.OrderBy(facade => !facade.Configured).ThenBy(facade => facade.OrderId));

            mService.RemoveConfiguration(selectedProfileName);
        }

        /// <summary>
        /// Swaps the selected network with the one above, both in the list and in OrderId, then
        /// sends the device its zero-based position. For example, moving from index 2 with OrderId
        /// 3 gives OrderId 2 and position 1.
        /// </summary>
        private void MovePositionUp()
        {
            var index = Networks.IndexOf(SelectedNetwork);
            if (index <= 0) return;

            var currentItem = Networks[index];
            Networks.RemoveAt(index);
            Networks.Insert(index - 1, currentItem);
            SelectedNetwork = currentItem;

            var tmpOrder = SelectedNetwork.OrderId;
            // After the remove and insert, index now holds the neighbour that was displaced, so it
            // receives the old OrderId.
            SelectedNetwork.OrderId = Networks[index].OrderId;
            Networks[index].OrderId = tmpOrder;

            if (SelectedNetwork.OrderId != null)
            {
                mService.SetWiFiConfigurationPosition(SelectedNetwork.SSID, SelectedNetwork.OrderId.Value - 1);
            }
        }

        /// <summary>
        /// Same swap as MovePositionUp, but with the entry below. After the move, index holds the
        /// former lower neighbour.
        /// </summary>
        private void MovePositionDown()
        {
            var index = Networks.IndexOf(SelectedNetwork);
            if (index + 1 >= Networks.Count) return;

            var currentItem = Networks[index];
            Networks.RemoveAt(index);
            Networks.Insert(index + 1, currentItem);
            SelectedNetwork = currentItem;

            var tmpOrder = SelectedNetwork.OrderId;
            SelectedNetwork.OrderId = Networks[index].OrderId;
            Networks[index].OrderId = tmpOrder;

            if (SelectedNetwork.OrderId != null)
            {
                mService.SetWiFiConfigurationPosition(SelectedNetwork.SSID, SelectedNetwork.OrderId.Value - 1);
            }
        }

        private void HandleServiceNotificationMessage(ServiceNotificationMessage<IWiFiManagerService> message)
        {
            // WLAN controls show as synchronizing between the WiFi service's RequestingData and
            // RequestedData notifications.
            switch (message.ServiceNotificationType)
            {
                case ServiceNotificationType.RequestingData:
                    WlanSynchronizing = true;
                    break;

                case ServiceNotificationType.RequestedData:
                    WlanSynchronizing = false;
                    break;
            }
        }

        private void HandleDeviceConnectionMessage(DeviceConnectionMessage message)
        {
            // Only ActiveConnectionChanged updates the device name; other connection types are
            // ignored.
            switch (message.DeviceConnectionType)
            {
                case DeviceConnectionType.ActiveConnectionChanged:
                {
                    mDevice = message.Device;
                    break;
                }
            }
        }

        private void HandleConnectionNameChangeMessage(ConnectionNameChangedMessage message)
        {
            mDevice = message.Device;
        }

        /// <summary>
        /// Does nothing unless infrastructure mode is on. It requests available networks, then both
        /// configuration kinds, then the current connection, each step only on an OK status. It
        /// then merges the lists and updates connection states on the UI thread. Polling continues
        /// only while every step returns OK.
        /// </summary>
        private void RefreshNetworkListAsync()
        {
            if (!InfrastructureModeEnabled)
            {
                return;
            }

            // Created once per polling session. AutoReset is false, so the timer fires once, and
            // each successful refresh restarts it. Polls therefore start about three seconds after
            // the previous results were applied, and Elapsed runs this method again.
            if (mRefreshTimer == null)
            {
                mRefreshTimer = new System.Timers.Timer(3000.0);
                mRefreshTimer.AutoReset = false;
                mRefreshTimer.Elapsed += (sender, args) => RefreshNetworkListAsync();
                mRefreshTimer.Start();
            }

            mService.GetAvailableNetworks((statusAvailableNetworks, networks) =>
            {
                if (statusAvailableNetworks == (int) VResults.OK)
                {
                    mService.GetWiFiConfigurations((statusConfigs, configurations) =>
                    {
                        if (statusConfigs == (int) VResults.OK)
                        {
                            mService.GetWiFiConfigurations2((statusConfigs2, configurations2) =>
                            {
                                if (statusConfigs2 == (int) VResults.OK)
                                {
                                    mService.GetCurrentWiFiConnection((statusCurrentConnection, connection) =>
                                    {
                                        if (statusCurrentConnection == (int) VResults.OK)
                                        {
                                            MergeWiFiNetworks(networks, configurations, configurations2);
                                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                            {
                                                UpdateConnectionState(connection);
                                                // If StopNetworkRefresh ran while the request was in
                                                // progress, mRefreshTimer is null here and polling
                                                // is not restarted.
                                                mRefreshTimer?.Start();
                                            });
                                        }
                                    });
                                }
                            });
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Builds a list entry for a stored passphrase configuration. The device's zero-based
        /// Position becomes the one-based OrderId, the inverse of the OrderId - 1 sent when moving
        /// entries. The password counts as encrypted for any encryption type other than None.
        /// </summary>
        private WiFiNetworkViewModel CreateWiFiNetworkViewModel(VTPModule.WiFiConfiguration config, bool isAvailable, UInt32 signalQuality)
        {
            return new WiFiNetworkViewModel(mFileIoService)
                   {
                       Configured = true,
                       Available = isAvailable,
                       ConnectionStatus = VTPModule.WiFiConnectionStatus.WiFiConnectionStatusDisconnected,
                       OrderId = config.Position + 1,
                       SSID = config.SSID,
                       Security = config.SecurityType,
                       Encryption = config.EncryptionType,
                       Password = config.Passphrase,
                       PasswordEncrypted = config.EncryptionType != VTPModule.WiFiEncryptionType.WiFiEncryptionTypeNone,
                       IsHotspotConnection = config.IsAccessPoint,
                       AutoConnect = config.AutoConnect,
                       SignalQuality = signalQuality
                   };
        }

        /// <summary>
        /// Same as the passphrase overload, but for profile-file configurations: the entry carries
        /// the profile and credential paths instead of a passphrase.
        /// </summary>
        private WiFiNetworkViewModel CreateWiFiNetworkViewModel(VTPModule.WiFiConfiguration2 config, bool isAvailable, UInt32 signalQuality)
        {
            return new WiFiNetworkViewModel(mFileIoService)
                   {
                       Configured = true,
                       Available = isAvailable,
                       ConnectionStatus = VTPModule.WiFiConnectionStatus.WiFiConnectionStatusDisconnected,
                       OrderId = config.Position + 1,
                       SSID = config.SSID,
                       Security = config.SecurityType,
                       WlanProfilePath = config.XmlProfileFileName,
                       UserCredentialsPath = config.XmlUserCredentialsFileName,
                       SignalQuality = signalQuality
                   };
        }

        /// <summary>
        /// A network seen by the device without a stored configuration gets no OrderId, so it sorts
        /// after configured networks.
        /// </summary>
        private WiFiNetworkViewModel CreateWiFiNetworkViewModel(VTPModule.WiFiNetwork network)
        {
            return new WiFiNetworkViewModel(mFileIoService)
                   {
                       Configured = false,
                       Available = true,
                       ConnectionStatus = VTPModule.WiFiConnectionStatus.WiFiConnectionStatusDisconnected,
                       SSID = network.SSID,
                       Security = network.SecurityType,
                       Encryption = network.EncryptionType,
                       PasswordEncrypted = network.EncryptionType != VTPModule.WiFiEncryptionType.WiFiEncryptionTypeNone,
                       SignalQuality = network.SignalQuality
                   };
        }

        /// <summary>
        /// File names go in as given. File contents are read from the full paths only when those
        /// files exist; otherwise the content properties are not set.
        /// </summary>
        private static VTPModule.WiFiConfiguration2 CreateConfiguration2(WiFiNetworkViewModel viewModel)
        {
            VTPModule.WiFiConfiguration2 configuration2 = new VTPModule.WiFiConfiguration2
                                                          {
                                                              SSID = viewModel.SSID,
                                                              ConfigId = viewModel.SSID,
                                                              SecurityType = viewModel.Security,
                                                              XmlProfileFileName = viewModel.WlanProfileFileName,
                                                              XmlUserCredentialsFileName = viewModel.UserCredentialsFileName
                                                          };

            if (File.Exists(viewModel.WlanProfilePath))
            {
                configuration2.XmlProfileFileContent = File.ReadAllText(viewModel.WlanProfilePath);
            }

            if (File.Exists(viewModel.UserCredentialsPath))
            {
                configuration2.XmlUserCredentialsFileContent = File.ReadAllText(viewModel.UserCredentialsPath);
            }

            return configuration2;
        }

        /// <summary>
        /// Interleaves two sequences by OrderId, taking from the first while its OrderId is less
        /// than or equal to the second's. The result is ascending only if both inputs are. For
        /// example, [1, 4] and [2, 3] give 1, 2, 3, 4. When either OrderId is null, the second
        /// sequence's item is taken. Whatever remains in either sequence is appended at the end.
        /// </summary>
        private IEnumerable<WiFiNetworkViewModel> OrderedMerge(IEnumerable<WiFiNetworkViewModel> viewModels1, IEnumerable<WiFiNetworkViewModel> viewModels2)
        {
            using (IEnumerator<WiFiNetworkViewModel> enumerator1 = viewModels1.GetEnumerator())
            using (IEnumerator<WiFiNetworkViewModel> enumerator2 = viewModels2.GetEnumerator())
            {
                bool hasValue1 = enumerator1.MoveNext();
                bool hasValue2 = enumerator2.MoveNext();

                while (hasValue1 && enumerator1.Current != null && hasValue2 && enumerator2.Current != null)
                {
                    if (enumerator1.Current.OrderId <= enumerator2.Current.OrderId && enumerator1.Current.OrderId != null && enumerator2.Current.OrderId != null)
                    {
                        yield return enumerator1.Current;
                        hasValue1 = enumerator1.MoveNext();
                    }
                    else
                    {
                        yield return enumerator2.Current;
                        hasValue2 = enumerator2.MoveNext();
                    }
                }

                while (hasValue1)
                {
                    yield return enumerator1.Current;
                    hasValue1 = enumerator1.MoveNext();
                }

                while (hasValue2)
                {
                    yield return enumerator2.Current;
                    hasValue2 = enumerator2.MoveNext();
                }
            }
        }

        /// <summary>
        /// Matches by SSID and returns the first hit, or null when the configuration's network is
        /// not in range.
        /// </summary>
        private static VTPModule.WiFiNetwork FindNetwork(VTPModule.WiFiConfiguration config, IEnumerable<VTPModule.WiFiNetwork> networks)
        {
            return networks.FirstOrDefault(network => network.SSID == config.SSID);
        }

        private static VTPModule.WiFiNetwork FindNetwork(VTPModule.WiFiConfiguration2 config, IEnumerable<VTPModule.WiFiNetwork> networks)
        {
            return networks.FirstOrDefault(network => network.SSID == config.SSID);
        }

        /// <summary>
        /// True when either configuration kind has an entry with the network's SSID.
        /// </summary>
        private static bool IsNetworkConfigured(VTPModule.WiFiNetwork network, IEnumerable<VTPModule.WiFiConfiguration> configurations,
                                                IEnumerable<VTPModule.WiFiConfiguration2> configurations2)
        {
            return configurations.Any(configuration => configuration.SSID == network.SSID)
                   || configurations2.Any(configuration => configuration.SSID == network.SSID);
        }

        /// <summary>
        /// Splits the device data into three groups: configured networks in range, with their
        /// signal quality; unconfigured networks in range; and configured networks out of range,
        /// with signal quality 0. The configured groups merge both configuration kinds by OrderId.
        /// RefreshNetworkList then applies the final sort.
        /// </summary>
        private void MergeWiFiNetworks(IEnumerable<VTPModule.WiFiNetwork> availableNetworks, IEnumerable<VTPModule.WiFiConfiguration> configurations,
                                       IEnumerable<VTPModule.WiFiConfiguration2> configurations2)
        {
            // Materialized once so the repeated SSID lookups below do not re-enumerate the service
            // results.
            IList<VTPModule.WiFiNetwork> networks = availableNetworks as IList<VTPModule.WiFiNetwork> ?? availableNetworks.ToList();
            IList<VTPModule.WiFiConfiguration> wiFiConfigurations = configurations as IList<VTPModule.WiFiConfiguration> ?? configurations.ToList();
            IList<VTPModule.WiFiConfiguration2> wiFiConfigurations2 = configurations2 as IList<VTPModule.WiFiConfiguration2> ?? configurations2.ToList();

            IEnumerable<WiFiNetworkViewModel> availableConfigurations1 = wiFiConfigurations
                .Where(config => FindNetwork(config, networks) != null)
                .Select(config => CreateWiFiNetworkViewModel(config, true, FindNetwork(config, networks).SignalQuality));

            IEnumerable<WiFiNetworkViewModel> availableConfigurations2 = wiFiConfigurations2
                .Where(config => FindNetwork(config, networks) != null)
                .Select(config => CreateWiFiNetworkViewModel(config, true, FindNetwork(config, networks).SignalQuality));

            IEnumerable<WiFiNetworkViewModel> availableConfigurations = OrderedMerge(availableConfigurations1, availableConfigurations2);

            IEnumerable<WiFiNetworkViewModel> availableNonConfiguredNetworks = networks
                .Where(network => !IsNetworkConfigured(network, wiFiConfigurations, wiFiConfigurations2))
                .Select(CreateWiFiNetworkViewModel);

            IEnumerable<WiFiNetworkViewModel> unavailableConfigurations1 = wiFiConfigurations
                .Where(config => FindNetwork(config, networks) == null)
                .Select(config => CreateWiFiNetworkViewModel(config, false, 0));

            IEnumerable<WiFiNetworkViewModel> unavailableConfigurations2 = wiFiConfigurations2
                .Where(config => FindNetwork(config, networks) == null)
                .Select(config => CreateWiFiNetworkViewModel(config, false, 0));

            IEnumerable<WiFiNetworkViewModel> unavailableConfigurations = OrderedMerge(unavailableConfigurations1, unavailableConfigurations2);

            // The groups are lazy Select queries that would build new view models on every
            // enumeration. ToList fixes one set of instances.
            availableConfigurations = availableConfigurations.ToList();
            unavailableConfigurations = unavailableConfigurations.ToList();
            availableNonConfiguredNetworks = availableNonConfiguredNetworks.ToList();
            var allNetworks = availableConfigurations.Union(unavailableConfigurations).Union(availableNonConfiguredNetworks).ToList();

            // Networks is a bound collection, so it is replaced on the UI thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() => RefreshNetworkList(allNetworks));
        }

        /// <summary>
        /// Sends three independent requests whose callbacks are not ordered relative to each other.
        /// The connection check reads whichever HotspotNetwork is set when it runs.
        /// </summary>
        private void RefreshHotspotConnectionAsync()
        {
            mService.GetWiFiMode((status, mode) =>
            {
                if (status == (int) VResults.OK)
                {
                    switch (mode)
                    {
                        case VTPModule.WiFiMode.None:
                            // Backing fields are written directly so the mode setters do not send
                            // the mode back to the device. The notifications below then update the
                            // view.
                            mInfrastructureModeEnabled = false;
                            mHotspotModeEnabled = false;
                            break;
                        case VTPModule.WiFiMode.Infrastructure:
                            mInfrastructureModeEnabled = true;
                            mHotspotModeEnabled = false;
                            break;
                        case VTPModule.WiFiMode.AccessPoint:
                            mInfrastructureModeEnabled = false;
                            mHotspotModeEnabled = true;
                            break;
                    }

                    RaisePropertyChanged("InfrastructureModeEnabled");
                    RaisePropertyChanged("HotspotModeEnabled");
                    RaisePropertyChanged("HotspotModeEnabledAndAllowed");

                    // Infrastructure reloads the WLAN IP settings from the device, hotspot shows
                    // the hotspot facade, and no mode clears the area. Network polling is then
                    // started; it returns at once outside infrastructure mode.
                    if (mInfrastructureModeEnabled)
                    {
                        RefreshSettingsAsync();
                    }
                    else if (mHotspotModeEnabled)
                    {
                        WlanSelectedNetworkAdapter = HotspotNetworkAdapter;
                    }
                    else
                    {
                        WlanSelectedNetworkAdapter = null;
                    }

                    RefreshNetworkListAsync();
                }
            });
            mService.GetHotspotConfiguration((status, config) =>
            {
                if (status == (int) VResults.OK)
                {
                    // The hotspot is always shown as WPA2-PSK with an encrypted password. Multiple
                    // users are enabled only when the user limit is above 1.
                    HotspotNetwork = new WiFiNetworkViewModel(mFileIoService)
                                     {
                                         IsHotspotConnection = true,
                                         PasswordEncrypted = true,
                                         SSID = config.Name,
                                         MaxHotspotUser = config.MaxUser,
                                         MultiUserEnabled = config.MaxUser > 1,
                                         Security = VTPModule.WiFiSecurityType.WiFiSecurityTypeWpa2Psk,
                                         Frequency = config.Frequency,
                                         Channel = config.Channel
                                     };
                }
            });
            mService.GetCurrentWiFiConnection((status, connection) =>
            {
                // Marks the hotspot connected only when the active connection's profile name
                // equals the hotspot SSID.
                if (status == (int) VResults.OK && HotspotNetwork != null && connection.ProfileName == HotspotNetwork.SSID)
                {
                    HotspotNetwork.ConnectionStatus = VTPModule.WiFiConnectionStatus.WiFiConnectionStatusConnected;
                }
            });
        }

        /// <summary>
        /// Refills the list and restores the selection by SSID, since every entry is a new
        /// instance. The collection is then replaced by a sorted copy: configured entries by
        /// OrderId, followed by unconfigured ones in their original order. For example, configured
        /// OrderIds 2, 1 and one unconfigured network give 1, 2, unconfigured.
        /// </summary>
        private void RefreshNetworkList(IEnumerable<WiFiNetworkViewModel> networks)
        {
            string selectedProfileName = null;
            if (SelectedNetwork != null)
            {
                selectedProfileName = SelectedNetwork.SSID;
            }

            Networks.Clear();
            foreach (WiFiNetworkViewModel network in networks)
            {
                Networks.Add(network);
                if (network.SSID == selectedProfileName)
                {
                    SelectedNetwork = network;
                }
            }

            Networks = new ObservableCollection<WiFiNetworkViewModel>(Networks.OrderBy(facade => !facade.Configured).ThenBy(facade => facade.OrderId));
        }

        private void UpdateConnectionState(VTPModule.WiFiConnection connection)
        {
            // Every entry whose SSID equals the connection's profile name takes the connection
            // status. All other entries keep the Disconnected status they were created with.
            foreach (var network in Networks.Where(network => network.SSID == connection.ProfileName))
            {
                network.ConnectionStatus = connection.Status;
            }
        }

        #endregion

        #region Ethernet Member

        private void HandleServiceNotificationMessage(ServiceNotificationMessage<IEthernetManagerService> message)
        {
            // IP settings are disabled and show as synchronizing while the Ethernet service is
            // fetching data.
            switch (message.ServiceNotificationType)
            {
                case ServiceNotificationType.RequestingData:
                    SynchronizingIp = true;
                    IPSettingEnabled = false;
                    break;

                case ServiceNotificationType.RequestedData:
                    SynchronizingIp = false;
                    IPSettingEnabled = true;
                    break;
            }
        }

        #region Refresh methods

        /// <summary>
        /// Infrastructure mode only. The callback's status is not checked; RefreshSettings skips
        /// null settings and runs on the UI thread.
        /// </summary>
        private void RefreshSettingsAsync()
        {
            if (!InfrastructureModeEnabled)
            {
                return;
            }

            mEthernetManagerService.GetWiFiAdapterSettings((status, settings) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    RefreshSettings(settings);
                });
            });
        }

        private void RefreshSettings(AdapterSettings adapterSettings)
        {
            // Builds a new facade from the device values, with DHCP or Manual chosen from
            // EnableDHCP. The new facade replaces the previous one along with any uncommitted
            // edits in it.
            if (InfrastructureModeEnabled && adapterSettings != null)
            {
                NetworkAdapterFacade facade = new NetworkAdapterFacade(
                    adapterSettings.AdapterName, adapterSettings.EnableDHCP ? IpConfigurationType.DHCP : IpConfigurationType.Manual,
                    adapterSettings.Address, adapterSettings.Subnet, adapterSettings.Gateway);
                WlanSelectedNetworkAdapter = facade;
            }
        }

        #endregion

        /// <summary>
        /// A connected device enables WLAN and IP settings. Configuration mode makes WLAN editable
        /// and allows hotspot mode per the WiFi access flag. FastBoot makes WLAN read-only, and
        /// other modes leave these flags as they were.
        /// </summary>
        public void DeviceStateChanged(DeviceState deviceState)
        {
            if (deviceState.ConnectionEstablished)
            {
                WlanEnabled = true;
                IPSettingEnabled = true;
                switch (deviceState.DeviceMode)
                {
                    case DeviceMode.Configuration:
                        WlanIsReadOnly = false;
                        HotspotModeAllowed = deviceState.AccessMask.WiFi;
                        break;
                    case DeviceMode.FastBoot:
                        WlanIsReadOnly = true;
                        break;
                }
            }
            else
            {
                // On disconnect, all WLAN state is reset on the UI thread because it clears the
                // bound network list. Read-only is switched off so the next connection starts from
                // a writable state.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    WlanEnabled = false;
                    IPSettingEnabled = false;
                    Networks.Clear();
                    HotspotNetwork = null;
                    WlanSelectedNetworkAdapter = null;
                    WlanIsReadOnly = false;
                });
            }
        }

        #endregion
    }
}
