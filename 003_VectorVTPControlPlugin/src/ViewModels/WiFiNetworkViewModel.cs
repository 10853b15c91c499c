/*
 * Holds the editable settings of one WiFi network or hotspot for a settings dialog and decides
 * when they may be applied. Changing Security rebuilds the encryption choices, changing
 * IsHotspotConnection rebuilds the security choices, and changing Frequency rebuilds the channel
 * list and snaps Channel into it. WPF validation queries the IDataErrorInfo indexer, which records
 * failing properties in mErrorDictionary; CanApplySettings refuses while that dictionary has
 * entries. The apply and close commands only set DialogResult, and the browse commands fetch file
 * paths through the injected IFileIOService.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Xml;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Vector.VTP.ControlPlugin.Properties;
using Vector.VTP.ControlPlugin.Services;
using VTPModule;
using File = System.IO.File;
using Path = System.IO.Path;
using PathTooLongException = System.IO.PathTooLongException;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /// <summary>
    /// Equality and hashing use only SSID, so two instances with the same name but different
    /// settings count as equal.
    /// </summary>
    public class WiFiNetworkViewModel: ViewModelBase, IEquatable<WiFiNetworkViewModel>, IDataErrorInfo, ICloneable
    {
        private string mSSID = "";
        private string mPassword = "";
        private string mWlanProfilePath = "";
        private string mUserCredentialsPath = "";
        /// <summary>
        /// Nullable, so an entry can exist without any order position.
        /// </summary>
        private uint? mOrderId;
        private WiFiSecurityType mSecurity;
        private WiFiConnectionStatus mConnectionStatus;
        private bool mAvailable;
        private bool mConfigured;
        private WiFiEncryptionType mEncryption;
        private ObservableCollection<WiFiEncryptionType> mPossibleEncryptionTypes;
        /// <summary>
        /// Used only by the two browse commands to show the file dialog; the constructor rejects
        /// null.
        /// </summary>
        private readonly IFileIOService mFileIoService;
        /// <summary>
        /// Set to true by the SSID, Security, Password and AutoConnect setters and read by
        /// CanApplySettings. The constructor's AutoConnect = true changes the field from its
        /// default false, so this flag is already true when construction ends.
        /// </summary>
        private bool mIsDirty;
        private string mError;
        private bool mPasswordEncrypted;
        private bool? mDialogResult;
        private bool mIsHotspotConnection;
        private bool mAutoConnect;
        private ObservableCollection<WiFiSecurityType> mPossibleSecurityTypes;
        private uint mMaxHotspotUser;
        private uint mSignalQuality;
        private bool mMultiUserEnabled;

        /// <summary>
        /// Maps each property name that failed its last validation to its message. The indexer adds
        /// and removes entries, and CanApplySettings blocks applying while any entry remains.
        /// </summary>
        private readonly Dictionary<string, string> mErrorDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Lower-case hex digits; IsOnlyHexCharacters lower-cases each character before looking it
        /// up here, so 'A' through 'F' also match.
        /// </summary>
        private readonly List<string> mHexChars = new List<string>()
                                                      {
                                                          "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "a", "b", "c", "d", "e", "f"
                                                      };

        public int ButtonWidth
        {
            get { return ControlResizeForLocaleService.Instance.ButtonWidth; }
        }

        public uint? OrderId
        {
            get { return mOrderId; }
            set
            {
                mOrderId = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// For a hotspot, the name combines SSID, Channel and the frequency label, for example
        /// SSID, channel 36 and "5 GHz"; otherwise it is just the SSID.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (!IsHotspotConnection)
                    return SSID;
                // The label comes from PossibleFrequencies using the current Frequency as the key.
                return string.Format(Resources.WificonfigWindowDisplayName, SSID, Channel, PossibleFrequencies[Frequency]);
            }
        }

        public string SSID
        {
            get { return mSSID; }
            set
            {
                if (mSSID == value)
                {
                    return;
                }
                mSSID = value;
                mIsDirty = true;
                RaisePropertyChanged();
                ApplySettingsCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// There is no equality check, so every assignment marks the entry dirty and rebuilds the
        /// encryption choices.
        /// </summary>
        public WiFiSecurityType Security
        {
            get { return mSecurity; }
            set
            {
                mSecurity = value;
                mIsDirty = true;
                // This must run before the notifications below so that bound views see the new
                // encryption list and the adjusted Encryption value.
                SetPossibleEncryptionTypes(mSecurity);
                RaisePropertyChanged();
                // Raising these names makes WPF query the indexer again, because password and
                // profile-file validation depend on Security.
                RaisePropertyChanged("Password");
                RaisePropertyChanged("WlanProfilePath");
                RaisePropertyChanged("UserCredentialsPath");
                ApplySettingsCommand.RaiseCanExecuteChanged();
                // These two flags switch which input group the view shows. Enterprise is Group2
                // and the other four types are Group1.
                RaisePropertyChanged("IsWiFiSecurityTypeGroup1");
                RaisePropertyChanged("IsWiFiSecurityTypeGroup2");
            }
        }

        public bool IsWiFiSecurityTypeGroup1
        {
            get { return GetGroup(Security) == WiFiSecurityTypeGroup.Group1; }
        }

        public bool IsWiFiSecurityTypeGroup2
        {
            get { return GetGroup(Security) == WiFiSecurityTypeGroup.Group2; }
        }

        public bool Connected
        {
            get { return ConnectionStatus == WiFiConnectionStatus.WiFiConnectionStatusConnected; }
        }

        /// <summary>
        /// The setter raises Status and Connected, the two properties derived from this value,
        /// rather than ConnectionStatus itself.
        /// </summary>
        public WiFiConnectionStatus ConnectionStatus
        {
            get { return mConnectionStatus; }
            set
            {
                if (mConnectionStatus == value)
                {
                    return;
                }
                mConnectionStatus = value;
                RaisePropertyChanged("Status");
                RaisePropertyChanged("Connected");
            }
        }

        /// <summary>
        /// Availability is checked first and then configuration, so an unavailable network shows
        /// "not available" whatever its connection status. Unlisted statuses fall to the "not
        /// ready" text.
        /// </summary>
        public string Status
        {
            get
            {
                if (!Available)
                    return Resources.WifiConfigWindowWlanStatusNotAvailable;
                if (!Configured)
                    return Resources.WifiConfigWindowWlanStatusNotConfigured;
                switch (ConnectionStatus)
                {
                    case WiFiConnectionStatus.WiFiConnectionStatusConnected:
                        return Resources.WifiConfigWindowWlanStatusConnected;
                    case WiFiConnectionStatus.WiFiConnectionStatusAdHocNetworkFormed:
                        return Resources.WifiConfigWindowWlanStatusAdhocNwFormed;
                    case WiFiConnectionStatus.WiFiConnectionStatusDisconnecting:
                        return Resources.WifiConfigWindowWlanStatusDisconnecting;
                    case WiFiConnectionStatus.WiFiConnectionStatusDisconnected:
                        return Resources.WifiConfigWindowWlanStatusDisconnected;
                    case WiFiConnectionStatus.WiFiConnectionStatusAssociating:
                        return Resources.WifiConfigWindowWlanStatusAssociating;
                    case WiFiConnectionStatus.WiFiConnectionStatusDiscovering:
                        return Resources.WifiConfigWindowWlanStatusDiscovering;
                    case WiFiConnectionStatus.WiFiConnectionStatusAuthenticating:
                        return Resources.WifiConfigWindowWlanStatusAuthenticating;
                    default:
                        return Resources.WifiConfigWindowWlanStatusNotReady;
                }
            }
        }

        public bool Available
        {
            get { return mAvailable; }
            set
            {
                if (mAvailable == value)
                {
                    return;
                }
                mAvailable = value;
                RaisePropertyChanged();
                RaisePropertyChanged("Status");
            }
        }

        public bool Configured
        {
            get { return mConfigured; }
            set
            {
                if (mConfigured == value)
                {
                    return;
                }
                mConfigured = value;
                RaisePropertyChanged();
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// Any assignment clears PasswordEncrypted, so ValidatePassword checks newly typed text
        /// instead of skipping it as a stored encrypted value.
        /// </summary>
        public string Password
        {
            get { return mPassword; }
            set
            {
                mPassword = value;
                if (PasswordEncrypted)
                {
                    PasswordEncrypted = false;
                }
                mIsDirty = true;
                RaisePropertyChanged();
                ApplySettingsCommand.RaiseCanExecuteChanged();
            }
        }

        public bool PasswordEncrypted
        {
            get { return mPasswordEncrypted; }
            set
            {
                mPasswordEncrypted = value;
                RaisePropertyChanged();
            }
        }

        public WiFiEncryptionType Encryption
        {
            get { return mEncryption; }
            set
            {
                mEncryption = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Raises WlanProfileFileName too, since that property is derived from this path.
        /// </summary>
        public string WlanProfilePath
        {
            get { return mWlanProfilePath; }
            set
            {
                if (value == mWlanProfilePath) 
                    return;

                mWlanProfilePath = value;
                RaisePropertyChanged();
                RaisePropertyChanged("WlanProfileFileName");
            }
        }

        /// <summary>
        /// Returns null for an empty path or when Path.GetFileName throws ArgumentException. The
        /// browse dialog uses it as its initial file name.
        /// </summary>
        public string WlanProfileFileName
        {
            get
            {
                if (string.IsNullOrEmpty(WlanProfilePath))
                {
                    return null;
                }
                try
                {
                    return Path.GetFileName(WlanProfilePath);
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Like WlanProfileFileName, but it also catches PathTooLongException, which
        /// Path.GetDirectoryName can throw. A bad path gives null, so the dialog opens with no
        /// initial directory.
        /// </summary>
        private string WlanProfileDirectoryName
        {
            get
            {
                if (string.IsNullOrEmpty(WlanProfilePath))
                {
                    return null;
                }
                try
                {
                    return Path.GetDirectoryName(WlanProfilePath);
                }
                catch (ArgumentException)
                {
                    return null;
                }
                catch (PathTooLongException)
                {
                    return null;
                }
            }
        }

        public ICommand BrowseWlanProfileCommand { get; private set; }

        /// <summary>
        /// Used only for the enterprise security type, as ValidateUserCredentialsPath shows.
        /// </summary>
        public string UserCredentialsPath
        {
            get { return mUserCredentialsPath; }
            set
            {
                if (value == mUserCredentialsPath)
                    return;

                mUserCredentialsPath = value;
                RaisePropertyChanged();
                RaisePropertyChanged("UserCredentialsFileName");
            }
        }

        public string UserCredentialsFileName
        {
            get
            {
                if (string.IsNullOrEmpty(UserCredentialsPath))
                {
                    return null;
                }
                try
                {
                    return Path.GetFileName(UserCredentialsPath);
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
        }

        private string UserCredentialsDirectoryName
        {
            get
            {
                if (string.IsNullOrEmpty(UserCredentialsPath))
                {
                    return null;
                }
                try
                {
                    return Path.GetDirectoryName(UserCredentialsPath);
                }
                catch (ArgumentException)
                {
                    return null;
                }
                catch (PathTooLongException)
                {
                    return null;
                }
            }
        }

        public ICommand BrowseUserCredentialsCommand { get; private set; }

        public bool AutoConnect
        {
            get { return mAutoConnect; }
            set
            {
                if (mAutoConnect == value)
                {
                    return;
                }
                mAutoConnect = value;
                mIsDirty = true;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The setter swaps the list of offered security types and refreshes
        /// IsFrequencySettingPossible, which depends on this flag. It does not change Security
        /// itself.
        /// </summary>
        public bool IsHotspotConnection
        {
            get { return mIsHotspotConnection; }
            set
            {
                if (mIsHotspotConnection == value)
                {
                    return;
                }
                mIsHotspotConnection = value;
                SetPossibleSecurityTypes();
                RaisePropertyChanged();
                RaisePropertyChanged("IsFrequencySettingPossible");
            }
        }

        public uint MaxHotspotUser
        {
            get { return mMaxHotspotUser; }
            set
            {
                mMaxHotspotUser = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Also fixes the user limit: true gives MaxHotspotUser 10, false gives 1.
        /// </summary>
        public bool MultiUserEnabled
        {
            get { return mMultiUserEnabled; }
            set
            {
                mMultiUserEnabled = value;
                MaxHotspotUser = mMultiUserEnabled ? (uint) 10 : (uint) 1;
                RaisePropertyChanged();
            }
        }

        public uint SignalQuality
        {
            get { return mSignalQuality; }
            set
            {
                mSignalQuality = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<WiFiEncryptionType> PossibleEncryptionTypes
        {
            get { return mPossibleEncryptionTypes; }
            private set
            {
                mPossibleEncryptionTypes = value;
                RaisePropertyChanged();
            }
        }

        private Dictionary<WiFiFrequency, string> mPossibleFrequencies;
        /// <summary>
        /// Created lazily on first read and then reused. It has exactly two entries, 2.4 GHz and 5
        /// GHz.
        /// </summary>
        public Dictionary<WiFiFrequency, string> PossibleFrequencies
        {
            get
            {
                return mPossibleFrequencies ??
                       (mPossibleFrequencies =
                        new Dictionary<WiFiFrequency, string>()
                            {
                                {
                                    WiFiFrequency.WiFi24G,"2.4 GHz"
                                },
                                {
                                    WiFiFrequency.WiFi5G,"5 GHz"
                                }
                            });
            }
        }

        private Dictionary<uint, string> mPossibleChannels;
        public Dictionary<uint, string> PossibleChannels
        {
            get { return mPossibleChannels; }
            set
            {
                mPossibleChannels = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<WiFiSecurityType> PossibleSecurityTypes
        {
            get { return mPossibleSecurityTypes; }
            private set
            {
                mPossibleSecurityTypes = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Holds the message of the most recent indexer query only, not an aggregate of all the
        /// errors.
        /// </summary>
        public string Error
        {
            get { return mError; }
            private set
            {
                mError = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand ApplySettingsCommand { get; private set; }

        public bool? DialogResult
        {
            get { return mDialogResult; }
            private set
            {
                mDialogResult = value;
                RaisePropertyChanged();
            }
        }

        public RelayCommand CloseDialogCommand { get; private set; }

        /// <summary>
        /// The Frequency setter always replaces PossibleChannels, and it may change Channel when
        /// the current channel is not in the new list.
        /// </summary>
        private WiFiFrequency mFrequency;
        public WiFiFrequency Frequency
        {
            get { return mFrequency; }
            set
            {
                mFrequency = value;
                // An undefined enum value, for example a value cast from an unknown number, marks
                // frequency setting as unsupported and falls back to 2.4 GHz.
                if (!Enum.IsDefined(typeof(WiFiFrequency), mFrequency)) //ensure(validate) only define values are set
                {
                    IsFrequencySettingSupported = false;
                    mFrequency = WiFiFrequency.WiFi24G; //fallback default
                }
                // Rebuilds the channel list for the frequency that was actually stored. Switching
                // from 2.4 GHz channel 6 to 5 GHz gives channel 36, because 6 is not in the 5 GHz
                // list.
                SetPossibleChannels(mFrequency);
                RaisePropertyChanged();
            }
        }

        private uint mChannel;
        public uint Channel
        {
            get { return mChannel; }
            set
            {
                mChannel = value;
                // A channel that is not in the current list marks frequency setting as unsupported
                // and stores channel 11. A null list, as before Frequency is first set, takes the
                // same path.
                if (mPossibleChannels == null || !mPossibleChannels.ContainsKey(mChannel)) //ensure(validate) only define values are set
                {
                    IsFrequencySettingSupported = false;
                    mChannel = 11; //fallback default
                }
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// True only when the device supports frequency selection and the entry is a hotspot.
        /// </summary>
        public bool IsFrequencySettingPossible
        {
            get { return mIsFrequencySettingSupported && mIsHotspotConnection; }
        }

        private bool mIsFrequencySettingSupported;
        public bool IsFrequencySettingSupported
        {
            get { return mIsFrequencySettingSupported; }
            set
            {
                if (mIsFrequencySettingSupported == value)
                    return;

                mIsFrequencySettingSupported = value;
                RaisePropertyChanged();
                RaisePropertyChanged("IsFrequencySettingPossible");
            }
        }

        /// <summary>
        /// Order matters. Frequency is set first so that PossibleChannels exists before anything
        /// reads Channel. The setters of SSID, Password and Security call ApplySettingsCommand, so
        /// they must not run before that command is created below.
        /// </summary>
        public WiFiNetworkViewModel(IFileIOService fileIoService)
        {
            if (fileIoService == null)
                throw new ArgumentNullException("fileIoService");

            mFileIoService = fileIoService;
            Frequency = WiFiFrequency.WiFi24G;
            SetPossibleSecurityTypes();
            AutoConnect = true;
            MultiUserEnabled = false;
            // Set last, so the supported flag ends up true here even though the Frequency and
            // Channel setters above can set it to false.
            IsFrequencySettingSupported = true;
            ApplySettingsCommand = new RelayCommand(ApplySettings, CanApplySettings);
            CloseDialogCommand = new RelayCommand(CloseDialog);
            BrowseWlanProfileCommand = new RelayCommand(BrowseWlanProfile);
            BrowseUserCredentialsCommand = new RelayCommand(BrowseUserCredentials);
        }

        private void CloseDialog()
        {
            DialogResult = false;
        }

        private void ApplySettings()
        {
            DialogResult = true;
        }

        /// <summary>
        /// Returns false while any property has a recorded validation error. A Group1 network can
        /// be applied when edited, or when it is available, unencrypted and not yet configured; for
        /// example, an open network that was seen but never set up needs no edits first. Enterprise
        /// is always allowed once there are no errors.
        /// </summary>
        private bool CanApplySettings()
        {
            if (mErrorDictionary.Count > 0)
            {
                return false;
            }
            switch (GetGroup(Security))
            {
                case WiFiSecurityTypeGroup.Group1:
                    return mIsDirty || (Available && Encryption == WiFiEncryptionType.WiFiEncryptionTypeNone && !Configured);
                case WiFiSecurityTypeGroup.Group2:
                    return true;
            }
            // Only reached if GetGroup returned an unhandled group; GetGroup itself throws for
            // unknown security types.
            return false;
        }

        /// <summary>
        /// WPF calls this per bound property name. Only four names are validated; any other name
        /// yields an empty message and removes any stale entry stored under that name.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                Error = string.Empty;

                switch (columnName)
                {
                    case "Password":
                        Error = ValidatePassword(Password);
                        break;
                    case "SSID":
                        Error = ValidateSSID(SSID);
                        break;
                    case "WlanProfilePath":
                        Error = ValidateWlanProfilePath();
                        break;
                    case "UserCredentialsPath":
                        Error = ValidateUserCredentialsPath();
                        break;
                }
                // Keeps mErrorDictionary in step with the latest result: a success drops the entry
                // and a new failure adds it. An existing entry keeps its first message even if the
                // text changes.
                if ((string.IsNullOrEmpty(Error)) && (mErrorDictionary.ContainsKey(columnName)))
                    mErrorDictionary.Remove(columnName);
                if ((!string.IsNullOrEmpty(Error)) && (!mErrorDictionary.ContainsKey(columnName)))
                    mErrorDictionary.Add(columnName, Error);
                return Error;
            }
        }

        #region IEquatable

        /// <summary>
        /// Compares SSIDs with ordinal, case-sensitive string equality. Both this and GetHashCode
        /// call members on SSID, so they need SSID to be non-null.
        /// </summary>
        public bool Equals(WiFiNetworkViewModel other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return SSID.Equals(other.SSID);
        }

        public override int GetHashCode()
        {
            return SSID.GetHashCode();
        }

        #endregion

        #region IClonable

        /// <summary>
        /// The constructor runs first and sets its defaults, then the initializer overwrites the
        /// fields directly. Setters are bypassed, so no notifications fire and no validation runs.
        /// The collections and the channel dictionary are the same instances as the source's.
        /// AutoConnect, the dirty flag and the error dictionary are not copied, so the clone keeps
        /// the constructor's values for them.
        /// </summary>
        public object Clone()
        {
            return new WiFiNetworkViewModel(mFileIoService)
            {
                mAvailable = mAvailable,
                mConfigured = mConfigured,
                mConnectionStatus = mConnectionStatus,
                mEncryption = mEncryption,
                mOrderId = mOrderId,
                mError = mError,
                mPassword = mPassword,
                mPasswordEncrypted = mPasswordEncrypted,
                mSSID = mSSID,
                mSecurity = mSecurity,
                mPossibleEncryptionTypes = mPossibleEncryptionTypes,
                mIsHotspotConnection = mIsHotspotConnection,
                mPossibleSecurityTypes = mPossibleSecurityTypes,
                mMaxHotspotUser = mMaxHotspotUser,
                mMultiUserEnabled = mMultiUserEnabled,
                mFrequency = mFrequency,
                mChannel = mChannel,
                mPossibleChannels = mPossibleChannels,
                mIsFrequencySettingSupported = mIsFrequencySettingSupported,
                mWlanProfilePath = mWlanProfilePath,
                mUserCredentialsPath = mUserCredentialsPath
            };
        }
        #endregion

        /// <summary>
        /// After replacing the list, a channel that is not in it is moved to that band's default
        /// (11 or 36). The default is in the list, so the Channel setter does not flag the setting
        /// as unsupported.
        /// </summary>
        private void SetPossibleChannels(WiFiFrequency frequency)
        {
            switch (frequency)
            {
                case WiFiFrequency.WiFi24G:
                    PossibleChannels =
                        new Dictionary<uint, string>()
                            {
                                { 1, "1"},
                                { 2, "2"},
                                { 3, "3"},
                                { 4, "4"},
                                { 5, "5"},
                                { 6, "6"},
                                { 7, "7"},
                                { 8, "8"},
                                { 9, "9"},
                                { 10, "10"},
                                { 11, "11"},
                                { 12, "12"},
                                { 13, "13"}
                            };
                    if (!PossibleChannels.ContainsKey(Channel))
                        Channel = 11;
                    break;
                case WiFiFrequency.WiFi5G:
                    PossibleChannels =
                        new Dictionary<uint, string>()
                            {
                                { 36, "36"},
                                { 40, "40"},
                                { 44, "44"},
                                { 48, "48"}
                            };
                    if (!PossibleChannels.ContainsKey(Channel))
                        Channel = 36;
                    break;
            }
        }

        /// <summary>
        /// The None type allows None or WEP encryption and resets to None, and WEP forces WEP. The
        /// WPA and WPA2 PSK types keep TKIP or AES if one is already chosen, and otherwise pick
        /// TKIP. Any other type, including Enterprise, allows only None.
        /// </summary>
        private void SetPossibleEncryptionTypes(WiFiSecurityType security)
        {
            switch (security)
            {
                case WiFiSecurityType.WiFiSecurityTypeNone:
                    PossibleEncryptionTypes = new ObservableCollection<WiFiEncryptionType>
                                                  {
                                                      WiFiEncryptionType.WiFiEncryptionTypeNone,
                                                      WiFiEncryptionType.WiFiEncryptionTypeWep
                                                  };
                    Encryption = WiFiEncryptionType.WiFiEncryptionTypeNone;
                    break;
                case WiFiSecurityType.WiFiSecurityTypeWep:
                    PossibleEncryptionTypes = new ObservableCollection<WiFiEncryptionType>
                                                  {
                                                      WiFiEncryptionType.WiFiEncryptionTypeWep
                                                  };
                    Encryption = WiFiEncryptionType.WiFiEncryptionTypeWep;
                    break;
                case WiFiSecurityType.WiFiSecurityTypeWpaPsk:
                case WiFiSecurityType.WiFiSecurityTypeWpa2Psk:
                    PossibleEncryptionTypes = new ObservableCollection<WiFiEncryptionType>
                                                  {
                                                      WiFiEncryptionType.WiFiEncryptionTypeTkip,
                                                      WiFiEncryptionType.WiFiEncryptionTypeAes
                                                  };
                    if (Encryption != WiFiEncryptionType.WiFiEncryptionTypeTkip && Encryption != WiFiEncryptionType.WiFiEncryptionTypeAes)
                        Encryption = WiFiEncryptionType.WiFiEncryptionTypeTkip;
                    break;
                default:
                    PossibleEncryptionTypes = new ObservableCollection<WiFiEncryptionType> { WiFiEncryptionType.WiFiEncryptionTypeNone };
                    Encryption = WiFiEncryptionType.WiFiEncryptionTypeNone;
                    break;
            }
        }

        /// <summary>
        /// A hotspot offers only WPA2-PSK. A client connection offers all five types.
        /// </summary>
        private void SetPossibleSecurityTypes()
        {
            if (IsHotspotConnection)
            {
                PossibleSecurityTypes = new ObservableCollection<WiFiSecurityType>
                                            {
                                                WiFiSecurityType.WiFiSecurityTypeWpa2Psk
                                            };
            }
            else
            {
                PossibleSecurityTypes = new ObservableCollection<WiFiSecurityType>
                                            {
                                                WiFiSecurityType.WiFiSecurityTypeNone,
                                                WiFiSecurityType.WiFiSecurityTypeWep,
                                                WiFiSecurityType.WiFiSecurityTypeWpaPsk,
                                                WiFiSecurityType.WiFiSecurityTypeWpa2Psk,
                                                WiFiSecurityType.WiFiSecurityTypeWpaEnterprise
                                            };
            }
        }

        /// <summary>
        /// Accepts 1 to 32 characters, counted as .NET string length. Null gives the generic error
        /// text rather than the empty-field message.
        /// </summary>
        private string ValidateSSID(string ssid)
        {
            if (ssid == null)
            {
                return Resources.ErrorMessageUnknownError;
            }
            if (ssid.Length < 1)
                return Resources.ErrorMessageEmptySsidField;
            if (ssid.Length > 32)
                return Resources.ErrorMessageSsidLength;
            return string.Empty;
        }

        /// <summary>
        /// An already encrypted stored password is not checked. A null value, and any security type
        /// other than WEP or WPA/WPA2-PSK, also pass.
        /// </summary>
        private string ValidatePassword(string value)
        {
            if (PasswordEncrypted)
                return string.Empty;

            if (value != null)
                switch (Security)
                {
                    case WiFiSecurityType.WiFiSecurityTypeWep:
                        // For WEP, 5 or 13 characters of any kind pass. 10 or 26 characters pass
                        // only if all are hex, so "0123456789" passes and "012345678g" fails.
                        if (value.Length == 5 || value.Length == 13)
                            return string.Empty;
                        if (value.Length == 10 || value.Length == 26)
                        {
                            if (IsOnlyHexCharacters(value))
                                return string.Empty;
                        }
                        return Resources.ErrorMessageInvalidSecurityKeyWep;
                    case WiFiSecurityType.WiFiSecurityTypeWpaPsk:
                    case WiFiSecurityType.WiFiSecurityTypeWpa2Psk:
                        // For PSK, 8 to 63 characters of any kind pass. Exactly 64 characters must
                        // all be hex, and 7 or 65 characters always fail.
                        if (value.Length >= 8 && value.Length < 64)
                            return string.Empty;
                        if (value.Length == 64 && IsOnlyHexCharacters(value))
                            return string.Empty;
                        return Resources.ErrorMessageInvalidSecurityKeyWpa2;
                }
            return string.Empty;
        }

        /// <summary>
        /// An empty string gives true, because All over no characters holds. The callers only pass
        /// lengths 10, 26 or 64.
        /// </summary>
        private bool IsOnlyHexCharacters(string stringValue)
        {
            return stringValue.ToCharArray().All(c => mHexChars.Contains(c.ToString().ToLower()));
        }

        private enum WiFiSecurityTypeGroup
        {
            Group1,
            Group2
        };

        /// <summary>
        /// Throws ArgumentOutOfRangeException for any security value other than the five listed
        /// ones. CanApplySettings and the group flags rely on this mapping.
        /// </summary>
        private static WiFiSecurityTypeGroup GetGroup(WiFiSecurityType securityType)
        {
            switch (securityType)
            {
                case WiFiSecurityType.WiFiSecurityTypeNone:
                case WiFiSecurityType.WiFiSecurityTypeWep:
                case WiFiSecurityType.WiFiSecurityTypeWpaPsk:
                case WiFiSecurityType.WiFiSecurityTypeWpa2Psk:
                    return WiFiSecurityTypeGroup.Group1;
                case WiFiSecurityType.WiFiSecurityTypeWpaEnterprise:
                    return WiFiSecurityTypeGroup.Group2;
                default:
                    throw new ArgumentOutOfRangeException("securityType", securityType.ToString());
            }
        }

        /// <summary>
        /// Opens the dialog at the current profile's folder and file name. A null return leaves
        /// WlanProfilePath unchanged; otherwise the setter also refreshes WlanProfileFileName.
        /// </summary>
        private void BrowseWlanProfile()
        {
            var settings = new FileLoadSettings
                                       {
                                           CheckFileExists = true,
                                           Filter = "WLAN Profile|*.xml",
                                           InitialDirectory = WlanProfileDirectoryName,
                                           InitialFileName = WlanProfileFileName,
                                           Title = "Choose the WLAN Profile"
                                       };

            var filePath = mFileIoService.OpenFileLoadDialog(settings);
            if (filePath != null)
                WlanProfilePath = filePath;
        }

        /// <summary>
        /// Works the same way as BrowseWlanProfile, but for the user credentials path.
        /// </summary>
        private void BrowseUserCredentials()
        {
            var settings = new FileLoadSettings
                            {
                                CheckFileExists = true,
                                Filter = "User credentials|*.xml",
                                InitialDirectory = UserCredentialsDirectoryName,
                                InitialFileName = UserCredentialsFileName,
                                Title = "Choose the User Credentials"
                            };

            var filePath = mFileIoService.OpenFileLoadDialog(settings);
            if (filePath != null)
                UserCredentialsPath = filePath;
        }

        /// <summary>
        /// Lets the setters omit the property name; the compiler supplies the calling member's
        /// name.
        /// </summary>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// The profile file matters only for Enterprise security; for other types this always
        /// reports no error.
        /// </summary>
        private string ValidateWlanProfilePath()
        {
            if (Security != WiFiSecurityType.WiFiSecurityTypeWpaEnterprise)
                return string.Empty;
            return ValidateXmlFile(WlanProfilePath);
        }

        private string ValidateUserCredentialsPath()
        {
            if (Security != WiFiSecurityType.WiFiSecurityTypeWpaEnterprise)
                return string.Empty;
            return ValidateXmlFile(UserCredentialsPath);
        }

        /// <summary>
        /// File.Exists returns false for a null or empty path, so an unset path gets the
        /// missing-file message. The reader is disposed when parsing finishes.
        /// </summary>
        private string ValidateXmlFile(string path)
        {
            if (!File.Exists(path))
                return "The file does not exist.";
            using (var xmlReader = XmlReader.Create(path))
            {
                return ValidateWellformedXml(xmlReader);
            }
        }

        /// <summary>
        /// Success returns null, not an empty string. The indexer treats both as no error through
        /// string.IsNullOrEmpty. Only XmlException is caught.
        /// </summary>
        private string ValidateWellformedXml(XmlReader xmlReader)
        {
            try
            {
                new XmlDocument().Load(xmlReader);
                return null;
            }
            catch (XmlException)
            {
                return "Specify a well-formed XML file.";
            }
        }
    }
}
