// Stand-in for the maker's assembly Vector.HardwareConfigurator.ConfigurationCommon: a plain
// replacement holding only what the configuration program calls.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Vector.HardwareConfigurator.ConfigurationCommon
{
    /// <summary>Checks of the values a user types into filter rules.</summary>
    public static class Utils
    {
        private static readonly Regex IPV4_REGEX = new Regex(@"^(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)(\.(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)){3}$");
        private static readonly Regex MAC_REGEX = new Regex(@"^[0-9A-Fa-f]{2}([:-]?)[0-9A-Fa-f]{2}(\1[0-9A-Fa-f]{2}){4}$");

        /// <summary>
        /// True for an IPv4 address in dotted decimal form (four parts) or an IPv6 address.
        /// </summary>
        public static bool IsValidIpAddress(string text, out IPAddress address)
        {
            address = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            text = text.Trim();
            if (text.Contains(':'))
            {
                return IPAddress.TryParse(text, out address) && address.AddressFamily == AddressFamily.InterNetworkV6;
            }
            return IPV4_REGEX.IsMatch(text) && IPAddress.TryParse(text, out address);
        }

        /// <summary>True when the prefix length fits the address: 0-32 for IPv4, 0-128 for IPv6.</summary>
        public static bool IsValidPrefix(IPAddress address, byte prefix)
        {
            return prefix <= address.GetAddressBytes().Length * 8;
        }

        /// <summary>
        /// True for six bytes in hex, separated all by ':' or all by '-', or not separated.
        /// </summary>
        public static bool IsValidMacAddress(string text, out PhysicalAddress address)
        {
            address = null;
            if (text == null || !MAC_REGEX.IsMatch(text.Trim()))
            {
                return false;
            }
            address = PhysicalAddress.Parse(text.Trim().Replace(":", "").Replace("-", "").ToUpperInvariant());
            return true;
        }

        /// <summary>A number in decimal, or in hex with the prefix 0x.</summary>
        public static bool TryParseNumber(string text, out ushort number)
        {
            number = 0;
            if (text == null)
            {
                return false;
            }
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return ushort.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out number);
            }
            return ushort.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out number);
        }

        /// <summary>The address as six hex bytes separated by ':', e.g. 00:1A:2B:3C:4D:5E.</summary>
        public static string ToPrettyString(this PhysicalAddress address)
        {
            return string.Join(":", address.GetAddressBytes().Select(b => b.ToString("X2")));
        }
    }
}
