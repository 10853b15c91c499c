/*
 * Holds the editable remote-core settings as bindable properties and checks them through
 * IDataErrorInfo. The indexer decides for each checked field whether it is in use: the proxy port
 * only while UsesProxy is set, the server credentials while UsesServerCredentials is set, and the
 * proxy credentials only while both UsesProxy and UsesProxyCredentials are set. A field that is
 * not in use reports no error. ValuesValid asks the indexer about the five checked names, and
 * Error turns that answer into one general message. ProxyAddress is built from the address and the
 * port, so the setter of either one also notifies ProxyAddress.
 */
using System.ComponentModel;
using System.Text.RegularExpressions;
using Vector.VTP.ControlPlugin.Properties;
using Vector.VTP.Core.UI.ViewModels;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /// <summary>
    /// The editable fields of the remote-core settings: session, server and proxy with their
    /// credentials. Credentials and the proxy port are checked while they are in use.
    /// </summary>
    public class RemoteCoreSettingsPanelViewModel : ViewModelBaseEx, IDataErrorInfo
    {
        /// <summary>
        /// The characters user names and passwords may consist of.
        /// </summary>
        private static readonly Regex sValidCredential = new Regex(@"^[A-Za-z0-9\-_@#&]*$");

        private bool mIsSessionIdentifierReadOnly;
        /// <summary>
        /// Starts as true, while every other flag starts as false, so the fields can be edited
        /// until a caller sets this.
        /// </summary>
        private bool mEnabled = true;
        private string mSessionIdentifier;
        private string mSessionPasswordString;
        private string mServerAddress;
        private string mServerUserName;
        private string mServerPasswordString;
        private string mProxyAddressWithoutPort;
        /// <summary>
        /// Starts at 0, so once an address is set ProxyAddress ends in ":0" until a port is given.
        /// </summary>
        private int mProxyPort;
        private string mProxyUserName;
        private string mProxyPasswordString;
        private bool mUsesServerCredentials;
        private bool mUsesProxy;
        private bool mUsesProxyCredentials;

        public bool IsSessionIdentifierReadOnly
        {
            get { return mIsSessionIdentifierReadOnly; }
            set { this.SetStructProperty(ref mIsSessionIdentifierReadOnly, value); }
        }

        public bool Enabled
        {
            get { return mEnabled; }
            set { this.SetStructProperty(ref mEnabled, value); }
        }

        public string SessionIdentifier
        {
            get { return mSessionIdentifier; }
            set { mSessionIdentifier = value; RaisePropertyChanged("SessionIdentifier"); }
        }

        public string SessionPasswordString
        {
            get { return mSessionPasswordString; }
            set { mSessionPasswordString = value; RaisePropertyChanged("SessionPasswordString"); }
        }

        public string ServerAddress
        {
            get { return mServerAddress; }
            set { mServerAddress = value; RaisePropertyChanged("ServerAddress"); }
        }

        public string ServerUserName
        {
            get { return mServerUserName; }
            set { mServerUserName = value; RaisePropertyChanged("ServerUserName"); }
        }

        public string ServerPasswordString
        {
            get { return mServerPasswordString; }
            set { mServerPasswordString = value; RaisePropertyChanged("ServerPasswordString"); }
        }

        /// <summary>
        /// Gets or sets the proxy address with its scheme, e.g. "http://proxy".
        /// </summary>
        public string ProxyAddressWithoutPort
        {
            get { return mProxyAddressWithoutPort; }
            // ProxyAddress has no field of its own, so this setter also raises its change to keep
            // a bound view of it current.
            set { mProxyAddressWithoutPort = value; RaisePropertyChanged("ProxyAddressWithoutPort"); RaisePropertyChanged("ProxyAddress"); }
        }

        public int ProxyPort
        {
            get { return mProxyPort; }
            // The same reason as for the address: the combined ProxyAddress changes with the port.
            set { mProxyPort = value; RaisePropertyChanged("ProxyPort"); RaisePropertyChanged("ProxyAddress"); }
        }

        /// <summary>
        /// Gets the proxy address with its port, e.g. "http://proxy:8080"; empty without an address.
        /// </summary>
        public string ProxyAddress
        {
            get { return string.IsNullOrEmpty(ProxyAddressWithoutPort) ? string.Empty : ProxyAddressWithoutPort + ":" + ProxyPort; }
        }

        public string ProxyUserName
        {
            get { return mProxyUserName; }
            set { mProxyUserName = value; RaisePropertyChanged("ProxyUserName"); }
        }

        public string ProxyPasswordString
        {
            get { return mProxyPasswordString; }
            set { mProxyPasswordString = value; RaisePropertyChanged("ProxyPasswordString"); }
        }

        public bool UsesServerCredentials
        {
            get { return mUsesServerCredentials; }
            set { this.SetStructProperty(ref mUsesServerCredentials, value); }
        }

        public bool UsesProxy
        {
            get { return mUsesProxy; }
            set { this.SetStructProperty(ref mUsesProxy, value); }
        }

        public bool UsesProxyCredentials
        {
            get { return mUsesProxyCredentials; }
            set { this.SetStructProperty(ref mUsesProxyCredentials, value); }
        }

        /// <summary>
        /// Gets a value indicating whether every field in use holds a valid value.
        /// </summary>
        public bool ValuesValid
        {
            get
            {
                // These names must match the cases of the indexer, because a name the switch does
                // not know always counts as valid. A new checked field needs an entry in both
                // places.
                foreach (var property in new[] { "ProxyPort", "ServerUserName", "ServerPasswordString", "ProxyUserName", "ProxyPasswordString" })
                {
                    // A non-empty message means an error, and the first field found with one ends
                    // the check.
                    if (!string.IsNullOrEmpty(this[property])) { return false; }
                }

                return true;
            }
        }

        public string Error
        {
            // Gives one general message for the whole panel, not the message of the failing field.
            get { return ValuesValid ? string.Empty : Resources.ErrorMessageInvalidConfiguration; }
        }

        /// <summary>
        /// The proxy port is checked while a proxy is used, credentials while they are used.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ProxyPort":
                        // For example, 70000 is reported while a proxy is used, but gives no error
                        // while UsesProxy is false. A port of 0 passes this range check.
                        return UsesProxy && (ProxyPort < 0 || ProxyPort > 65535) ? Resources.ErrorMessageInvalidPort : string.Empty;
                    case "ServerUserName":
                        return CheckCredential(UsesServerCredentials, ServerUserName);
                    case "ServerPasswordString":
                        return CheckCredential(UsesServerCredentials, ServerPasswordString);
                    case "ProxyUserName":
                        // Both flags must be set, because proxy credentials count only while a
                        // proxy is in use.
                        return CheckCredential(UsesProxy && UsesProxyCredentials, ProxyUserName);
                    case "ProxyPasswordString":
                        return CheckCredential(UsesProxy && UsesProxyCredentials, ProxyPasswordString);
                }

                // Any other name, including an empty one, reports no error.
                return string.Empty;
            }
        }

        /// <summary>
        /// Makes the view read every field again, so their errors show.
        /// </summary>
        public void TriggerValidation()
        {
            // In the INotifyPropertyChanged convention, an empty property name stands for every
            // property, so bindings read all values and errors again.
            RaisePropertyChanged(string.Empty);
        }

        private static string CheckCredential(bool used, string value)
        {
            // A null value is checked as "", and the pattern's * accepts an empty string, so a
            // missing credential passes. For example, "user@x" passes, but "user.name" and "a b"
            // fail because '.' and the space are not in the set. Passwords get the same message as
            // user names.
            return used && !sValidCredential.IsMatch(value ?? string.Empty) ? Resources.ErrorMessageInvalidUserName : string.Empty;
        }
    }
}
