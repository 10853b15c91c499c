/*
 * Holds one VLAN entry with a name and a numeric identifier and announces property changes. Name
 * and Identifier changes also announce IsValid, which combines a regex check on the name with a
 * range check on the identifier. Each time EditName or EditIdentifier is set, the current value is
 * saved, and ResetName or ResetIdentifier restores that saved value. Copies keep the source UID.
 */
using System;
using System.Text.RegularExpressions;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Util
{
    public class VLan : DirtyCfgObservableObject
    {
        /// <summary>
        /// Built once from Configuration.MASK_NAME and shared by all instances.
        /// </summary>
        static readonly Regex NAME_REGEX = new Regex(Configuration.MASK_NAME);

        private string cancelName;
        private bool mAllowEditName;

        private ushort? cancelIdentifier;
        private bool mAllowEditIdentifier;
        private string mName;

        private ushort? mIdentifier;
        private bool mIsVisible = true;

        public string UID { get; set; }

        /// <summary>
        /// Manual changes of name/id are not wanted, because the need to be unique and need some calculations
        /// </summary>
        public bool EditName
        {
            get
            {
                return mAllowEditName;
            }

            set
            {
                Set(ref mAllowEditName, value, "EditName");
                // Every set, on or off, saves the current name as the value ResetName returns to.
                cancelName = mName;
            }
        }

        /// <summary>
        /// Manual changes of name/id are not wanted, because the need to be unique and need some calculations
        /// </summary>
        public bool EditIdentifier
        {
            get
            {
                return mAllowEditIdentifier;
            }
            set
            {
                Set(ref mAllowEditIdentifier, value, "EditIdentifier");
                // Saves the identifier that ResetIdentifier restores, on every set of the flag.
                cancelIdentifier = Identifier;
            }
        }

        [DirtyCfg]
        public string Name
        {
            get { return mName; }
            set
            {
                Set(ref mName, value, "Name");
                // IsValid depends on Name, so its change is announced as well.
                RaisePropertyChanged("IsValid");
            }
        }

        public bool IsValid => IsValidName && IsValidIdentifer;

        public bool IsValidName
        {
            get
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return false;
                }

                // Match returns the first match anywhere in the name, so equal length means that
                // match spans the whole name; a valid prefix followed by other characters fails.
                return NAME_REGEX.Match(Name).Length == Name.Length;
            }
        }

        public bool IsValidIdentifer
        {
            get
            {
                // Accepts 1 through 4094; a null identifier makes both comparisons false and is
                // invalid.
                return Identifier > 0 && Identifier < 4095;
            }
        }

        [DirtyCfg]
        public ushort? Identifier
        {
            get { return mIdentifier; }
            set
            {
                Set(ref mIdentifier, value, "Identifier");
                RaisePropertyChanged("IsValid");
            }
        }

        public bool IsVisible
        {
            get
            {
                return mIsVisible;
            }
            set
            {
                Set(ref mIsVisible, value, "IsVisible");
            }
        }

        public VLan(string name = default(string), ushort? id = default(ushort?))
        {
            Name = name;
            Identifier = id;
            // Valid entries use their name as the UID prefix, others use "VLAN"; the appended GUID
            // keeps UIDs distinct even for equal names.
            UID = (IsValid ? Name : "VLAN") + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Copies name, identifier and UID only; edit flags, saved reset values and IsVisible keep
        /// their defaults.
        /// </summary>
        public VLan(VLan src)
        {
            Name = src.Name;
            Identifier = src.Identifier;
            UID = src.UID;
        }

        public VLan Clone()
        {
            return new VLan(this);
        }

        public void ResetName()
        {
            Name = cancelName;
        }

        public void ResetIdentifier()
        {
            Identifier = cancelIdentifier;
        }

        /// <summary>
        /// Determine this is Placeholder object or not which used in VLan combobox.
        /// </summary>
        public bool IsPlaceHolder()
        {
            // A null name is not the empty string here, so such an entry is a placeholder only
            // when its identifier is missing.
            return this.Name == string.Empty || !this.Identifier.HasValue;
        }
    }
}
