/*
 * Filter property holding a text value, plus a mask for VID, for address, MAC, EtherType and
 * numeric fields. Validate checks the text against the rules of its FilterType and can rewrite it
 * in normal form. The non-copy constructors validate at once, while the copy constructors take the
 * source's IsValid without checking again. GenerateEqual strips an optional "/prefix", turns hex
 * fields into decimal and builds an Equal condition; GetByteCount looks up the field's size in
 * bytes.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Text;

using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

using Vector.HardwareConfigurator.Plugins;
using Vector.HardwareConfigurator.Plugins.CommonImplementations;

using Vector.HardwareConfigurator.Model.AbstractDataModel;

using Vector.HardwareConfigurator.Model.Utils;

using Vector.Networkinterfaces.ConfigData.Filter;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Util
{
    public class FilterProperty : BasicFilterProperty
    {
        [DirtyCfg]
        public string Value { get => mValue; set => Set(ref mValue, value); }
        public string Mask { get => mMask; set => Set(ref mMask, value); }

        /// <summary>
        /// Starts empty rather than null, so Validate on a fresh property runs the type checks
        /// instead of returning early.
        /// </summary>
        private string mValue = string.Empty;
        private string mMask;


        public FilterProperty(FilterType type, Filter owner) :
            base(type, owner)
        {
            // A FilterType outside Validate's cases, such as Port, makes Validate throw
            // ArgumentOutOfRangeException, so both non-copy constructors fail for such a type.
            Validate(false);
            SetDefaultMask();
        }
        public FilterProperty(FilterType type, string value, ushort? prefix, Filter owner = null) : base(type, owner)
        {
            Value = value;
            if (prefix.HasValue)
            {
                Value += $"/{prefix.Value}";
            }

            Validate(false);
            SetDefaultMask();
        }

        private void SetDefaultMask()
        {
            switch (MyType)
            {
                case FilterType.VID:
                    // Only VID gets a default mask; 0xFFF.ToString() gives the decimal text
                    // "4095". All other types keep a null mask.
                    Mask = 0xFFF.ToString();
                    break;
                case FilterType.DestMac:
                    break;
                case FilterType.SrcMac:
                    break;
                case FilterType.EtherType:
                    break;
                case FilterType.Direction:
                    break;
                case FilterType.Port:
                    break;
                case FilterType.IPDest:
                    break;
                case FilterType.IPSrc:
                    break;
                case FilterType.VanDongenID:
                case FilterType.EtherTypeDataContainer:
                case FilterType.MacInMacDest:
                case FilterType.MacInMacSrc:
                case FilterType.MacInMacVID:
                    break;
                default:
                    break;
            }
        }

        public void Validate(bool prettyPrint = false)
        {
            // Cleared first, so a null value or a failed parse leaves the property invalid.
            IsValid = false;

            if (Value == null)
            {
                return;
            }

            switch (MyType)
            {
                case FilterType.IPDest:
                case FilterType.IPSrc:
                    Match match = IP_AND_PREFIX_REGEX.Match(Value);
                    string address = match.Groups["Address"].ToString();
                    string prefixString = match.Groups["Prefix"].Success ? match.Groups["Prefix"].ToString() : null;

                    IPAddress parsedAddress;

                    if (!ConfigurationCommon.Utils.IsValidIpAddress(address, out parsedAddress))
                    {
                        IsValid = false;
                    }
                    else if (prefixString != null)
                    {
                        byte parsedPrefix;
                        // The prefix must parse as a byte, so "300" or "24/8" fail before the
                        // range check that depends on the address.
                        IsValid = byte.TryParse(prefixString, out parsedPrefix) && ConfigurationCommon.Utils.IsValidPrefix(parsedAddress, parsedPrefix);
                    }
                    else
                    {
                        IsValid = true;
                    }

                    if (prettyPrint && IsValid)
                    {
                        // Rewrites the value from the parsed address's text and keeps the original
                        // prefix text.
                        Value = parsedAddress + (prefixString != null ? $"/{prefixString}" : "");
                    }

                    break;
                case FilterType.DestMac:
                case FilterType.SrcMac:
                case FilterType.MacInMacDest:
                case FilterType.MacInMacSrc:
                    PhysicalAddress result;
                    IsValid = ConfigurationCommon.Utils.IsValidMacAddress(Value, out result);

                    if (prettyPrint && IsValid)
                    {
                        Value = result.ToPrettyString();
                    }

                    break;
                case FilterType.EtherType:
                    ushort parsedEtherType;
                    // Accepts plain hex digits only: "0800" and "88B5" are valid, while a "0x"
                    // prefix or any value above FFFF fails.
                    IsValid = ushort.TryParse(Value, NumberStyles.HexNumber, null, out parsedEtherType);
                    break;
                case FilterType.VanDongenID:
                    byte parsedVanDongenId;
                    // Hex byte: "1A" is valid, while "100" is above 0xFF and fails.
                    IsValid = byte.TryParse(Value, NumberStyles.HexNumber, null, out parsedVanDongenId);
                    break;
                case FilterType.VID:
                case FilterType.EtherTypeDataContainer:
                case FilterType.MacInMacVID:
                    ushort parsedNumber;
                    IsValid = ConfigurationCommon.Utils.TryParseNumber(Value, out parsedNumber);

                    if (IsValid && MyType == FilterType.VID)
                    {
                        // VID must lie in 1..4094, so 0 and 4095 are rejected.
                        IsValid = parsedNumber > 0 && parsedNumber < 4095;
                    }

                    if (prettyPrint && IsValid)
                    {
                        Value = parsedNumber.ToString();
                    }

                    break;
                case FilterType.Direction:
                    IsValid = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        public FilterProperty(FilterProperty src, Filter owner = null) :
            base(src, owner)
        {
            Value = src.Value;
            Mask = src.Mask;
            // IsValid is copied rather than computed again, so a copy keeps the source's validity
            // as it stood.
            IsValid = src.IsValid;
        }
        public FilterProperty(FilterProperty src) :
            base(src)
        {
            Value = src.Value;
            Mask = src.Mask;
            IsValid = src.IsValid;
        }

        public override object Clone()
        {
            return new FilterProperty(this);
        }
        public override object Clone(Filter owner)
        {
            return new FilterProperty(this, owner);
        }

        internal void Update(FilterProperty value)
        {
            base.Update(value);

            // Only values that differ are assigned, and IsValid is not computed again.
            if (Value != value.Value)
            {
                Value = value.Value;
            }
            if (Mask != value.Mask)
            {
                Mask = value.Mask;
            }
        }

        public Equal GenerateEqual()
        {
            // Value must not be null here. The text after the first slash becomes Prefix through
            // ushort.Parse, which throws on text that is not a number.
            var words = Value.Split(new char[] { '/' });
            var valueString = words[0];

            switch (MyType)
            {
                case FilterType.EtherType:
                    // Hex text becomes decimal text: EtherType "0800" becomes "2048" and
                    // VanDongenID "1A" becomes "26".
                    valueString = Convert.ToUInt16(valueString, 16).ToString();
                    break;
                case FilterType.VanDongenID:
                    valueString = Convert.ToByte(valueString, 16).ToString();
                    break;
            }
            return new Equal()
            {
                Field = MyType.ToString(),
                Value = valueString,
                Mask = Mask,
                Prefix = (words.Length > 1) ? (ushort?)ushort.Parse(words[1]) : null
            };
        }

        public FieldType GetEquivalentFieldType()
        {
            return EnumMapping.Convert(MyType, Value);
        }

        public int GetByteCount()
        {
            FieldType fieldType = GetEquivalentFieldType();
            int myByteCount;
            // Field types missing from the table count as 0 bytes.
            if (!CommonHwVariant.FIELD_TYPE_TO_BYTE_COUNT.TryGetValue(fieldType, out myByteCount))
            {
                myByteCount = 0;
            }

            if (fieldType == FieldType.DestinationIpPair ||
                fieldType == FieldType.SourceIpPair)
            {
                // Source and destination IP pair types are fixed at 2 * 2 * 4 = 16 bytes, whatever
                // the table holds.
                myByteCount = 2 * 2 * 4;
            }
            return myByteCount;
        }
        private static readonly Regex IP_AND_PREFIX_REGEX = new Regex(@"(?<Address>[^/]*)(/(?<Prefix>.*))?");
    }
}
