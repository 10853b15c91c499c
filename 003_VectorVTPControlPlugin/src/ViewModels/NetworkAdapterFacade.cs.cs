/*
 * Wraps one network adapter's IP settings for data binding, tracks which of them differ from a
 * saved baseline, and validates the address fields for the view. Each tracked setter raises a
 * property change and then adds or removes that property's key in mDirtyDictionary, so IsDirty and
 * IsDirtyChanged follow whether any value differs from its baseline. The IDataErrorInfo indexer
 * validates a column when it is queried and records failing columns in mErrorDictionary, which
 * IsValid reads. CommitChanges makes the current values the new baseline, and ResetSettings copies
 * the baseline back.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Vector.VTP.Core.UI;
using Vector.VTP.ControlPlugin.Properties;
using Vector.VTP.Core.Logging;

namespace Vector.VTP.ControlPlugin.ViewModels
{

    public class NetworkAdapterFacade : ViewModelBase, IDataErrorInfo
    {
        #region This Region Used to Notify by ISDIRTY Change while change property

        private string mIpAddress;
        private string mSubnetMask;
        private string mGateway;
        private IpConfigurationType mConfigurationType;
        private string mAdapterName;


        /// <summary>
        /// Baseline values that the dirty check compares against. They are captured by the
        /// constructor, replaced by CommitChanges and restored by ResetSettings. AdapterName has no
        /// baseline and never marks the facade dirty.
        /// </summary>
        private IpConfigurationType mInitialConfigurationType;
        private string mInitialIpAddress;
        private string mInitialSubnetMask;
        private string mInitialGateway;


        public string AdapterName
        {
            get { return mAdapterName; }
            set
            {
                mAdapterName = value;
                RaisePropertyChanged("AdapterName");
            }
        }

        public IpConfigurationType ConfigurationType
        {
            get { return mConfigurationType; }
            set
            {
                mConfigurationType = value;
                RaisePropertyChanged("ConfigurationType");                                

                // The key is added only on the first change away from the baseline and removed
                // only when the value returns to it, so IsDirtyChanged fires when this property
                // changes state, not on every assignment.
                if (mConfigurationType != this.mInitialConfigurationType)
                {
                    if (!this.mDirtyDictionary.ContainsKey("ConfigurationType"))
                    {
                        this.mDirtyDictionary.Add("ConfigurationType", true);
                        this.OnIsDirtyChanged();
                    }
                }
                else
                {
                    if (this.mDirtyDictionary.ContainsKey("ConfigurationType"))
                    {
                        this.mDirtyDictionary.Remove("ConfigurationType");
                        this.OnIsDirtyChanged();
                    }
                }
            }
        }

        public string IpAddress
        {
            get { return mIpAddress; }
            set
            {
                mIpAddress = value;
                RaisePropertyChanged("IpAddress");                

                if (mIpAddress != this.mInitialIpAddress)
                {
                    if (!this.mDirtyDictionary.ContainsKey("IpAddress"))
                    {
                        this.mDirtyDictionary.Add("IpAddress", true);
                        this.OnIsDirtyChanged();
                    }
                }
                else
                {
                    if (this.mDirtyDictionary.ContainsKey("IpAddress"))
                    {
                        this.mDirtyDictionary.Remove("IpAddress");
                        this.OnIsDirtyChanged();
                    }
                }
            }
        }

        public string SubnetMask
        {
            get { return mSubnetMask; }
            set
            {
                mSubnetMask = value;
                RaisePropertyChanged("SubnetMask");                

                if (mSubnetMask != this.mInitialSubnetMask)
                {
                    if (!this.mDirtyDictionary.ContainsKey("SubnetMask"))
                    {
                        this.mDirtyDictionary.Add("SubnetMask", true);
                        this.OnIsDirtyChanged();
                    }
                }
                else
                {
                    if (this.mDirtyDictionary.ContainsKey("SubnetMask"))
                    {
                        this.mDirtyDictionary.Remove("SubnetMask");
                        this.OnIsDirtyChanged();
                    }
                }
            }
        }

        public string Gateway
        {
            get { return mGateway; }
            set
            {
                mGateway = value;
                RaisePropertyChanged("Gateway");                
                if (mGateway != this.mInitialGateway)
                {
                    if (!this.mDirtyDictionary.ContainsKey("Gateway"))
                    {
                        this.mDirtyDictionary.Add("Gateway", true);
                        this.OnIsDirtyChanged();
                    }
                }
                else
                {
                    if (this.mDirtyDictionary.ContainsKey("Gateway"))
                    {
                        this.mDirtyDictionary.Remove("Gateway");
                        this.OnIsDirtyChanged();
                    }
                }
            }
        }

        public bool IsDirty
        {
            get
            {
                // Only the keys matter, since every stored value is true. There is one key for
                // each tracked property that currently differs from its baseline.
                return this.mDirtyDictionary.Count > 0;
            }
        }

        public event EventHandler IsDirtyChanged;
        protected virtual void OnIsDirtyChanged()
        {
            EventHandler handler = IsDirtyChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        } 
        #endregion 

        #region This Region Used to Notify by IDataErroInfo
        private readonly Dictionary<string, string> mErrorDictionary = new Dictionary<string, string>();
        /// <summary>
        /// A field initializer creates this before the constructor body runs, and that matters
        /// because the constructor's property assignments already use it.
        /// </summary>
        private readonly Dictionary<string, bool> mDirtyDictionary = new Dictionary<string, bool>();


        public NetworkAdapterFacade(string adapterName, IpConfigurationType configurationType, string ipAddress, string subnetMask, string gateway)
        {
            // These assignments run through the setters while the baselines still hold their
            // defaults, so keys may be added here. The baselines are captured afterwards and the
            // dictionary is cleared without raising IsDirtyChanged, so a new instance starts
            // clean.
            this.ConfigurationType = configurationType;
            this.IpAddress = ipAddress;            
            this.SubnetMask = subnetMask;
            this.Gateway = gateway;
            this.AdapterName = adapterName;


            this.mInitialConfigurationType = configurationType;
            this.mInitialIpAddress = ipAddress;
            this.mInitialSubnetMask = subnetMask;
            this.mInitialGateway = gateway;

            this.mDirtyDictionary.Clear();
        }

        public string this[string columnName]
        {
            get
            {
                // Error is overwritten on every lookup, so it holds the result for the most
                // recently queried column only, not for the whole object.
                Error = String.Empty;

                if (columnName == "IpAddress")
                {
                    Error = ValidateIpAddress(IpAddress);
                }
                else if (columnName == "SubnetMask")
                {
                    Error = ValidateIpAddress(SubnetMask);
                }
                else if (columnName == "Gateway")
                {
                    // Gateway may be null or empty, while IpAddress and SubnetMask must pass the
                    // address check.
                    Error = ValidateIpAddress(Gateway, true);
                }

                // mErrorDictionary keeps one entry for each column whose last lookup failed. Any
                // other column name yields an empty message and drops whatever entry it had.
                if (String.IsNullOrEmpty(Error) && mErrorDictionary.ContainsKey(columnName))
                {
                    mErrorDictionary.Remove(columnName);
                }

                if (!String.IsNullOrEmpty(Error) && !mErrorDictionary.ContainsKey(columnName))
                {
                    mErrorDictionary.Add(columnName, Error);
                }

                return Error;
            }
        }

        public string Error { get; private set; }

        public void ResetSettings()
        {
            // Each setter removes its own dirty key and may raise IsDirtyChanged. The clear and
            // the raise below then fire the event once more, even if nothing was dirty.
            ConfigurationType = this.mInitialConfigurationType;
            IpAddress = this.mInitialIpAddress;
            SubnetMask = this.mInitialSubnetMask;
            Gateway = this.mInitialGateway;

            this.mDirtyDictionary.Clear();
            this.OnIsDirtyChanged();
        }

        public bool IsValid()
        {
            // This reflects only columns that have been looked up through the indexer. A column
            // that was never queried counts as valid.
            return this.mErrorDictionary.Count == 0;
        }

        public void CommitChanges()
        {
            // Once the current values become the baseline, later edits are compared against what
            // was committed, and ResetSettings returns to these values.
            this.mInitialConfigurationType = this.ConfigurationType;
            this.mInitialIpAddress = this.IpAddress;
            this.mInitialSubnetMask = this.SubnetMask;
            this.mInitialGateway = this.Gateway;

            this.mDirtyDictionary.Clear();
            this.OnIsDirtyChanged();
        }
        #endregion

        #region This Region Used to Check is IP address in Valid Format
        private string ValidateIpAddress(string ipAddress, bool allowEmpty = false)
        {
            // The empty-input shortcut applies only when allowEmpty is set. Otherwise empty or
            // null input goes straight to DialogHelper.IsIpAddress.
            if (allowEmpty && String.IsNullOrEmpty(ipAddress))
            {
                return String.Empty;
            }

            if (DialogHelper.IsIpAddress(ipAddress))
            {
                return String.Empty;
            }
            else
            {
                return Resources.ErrorMessageInvalidIp;
            }
        }
        #endregion        
    }
}
