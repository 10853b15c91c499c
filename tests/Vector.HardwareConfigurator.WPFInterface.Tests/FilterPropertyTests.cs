/*
 * Checks FilterProperty, which holds one typed value of a filter rule: whether a value is valid
 * for its FilterType, how Validate(true) rewrites it into a canonical form, and what GenerateEqual
 * produces for the configuration. Each case builds the property from a type, a text value and an
 * optional prefix, then reads IsValid, Value or the fields of the generated entry.
 */
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.Model.Utils;
using Xunit;

namespace Vector.HardwareConfigurator.WPFInterface.Tests
{
    /// <summary>
    /// The values a user types into a filter rule: validation per filter type, and the rule entry
    /// written into the configuration.
    /// </summary>
    public class FilterPropertyTests
    {
        /// <summary>
        /// The rows test the limits: an IPv4 prefix above 32 and an octet above 255 fail, a MAC
        /// needs all six groups, EtherType takes hex digits but not names, and VID accepts 4094 but
        /// not 4095.
        /// </summary>
        [Theory]
        [InlineData(FilterType.IPDest, "192.168.0.1", true)]
        [InlineData(FilterType.IPSrc, "10.0.0.0/8", true)]
        [InlineData(FilterType.IPSrc, "10.0.0.0/33", false)]
        [InlineData(FilterType.IPDest, "300.0.0.1", false)]
        [InlineData(FilterType.DestMac, "00-1a-2b-3c-4d-5e", true)]
        [InlineData(FilterType.SrcMac, "00:1a:2b", false)]
        [InlineData(FilterType.MacInMacDest, "00-1a-2b-3c-4d-5e", true)]
        [InlineData(FilterType.EtherType, "86dd", true)]
        [InlineData(FilterType.EtherType, "IPv4", false)]
        [InlineData(FilterType.VID, "4094", true)]
        [InlineData(FilterType.VID, "4095", false)]
        public void Validate_AcceptsOnlyValuesOfTheFilterType(FilterType type, string value, bool valid)
        {
            var property = new FilterProperty(type, value, null);

            Assert.Equal(valid, property.IsValid);
        }

        [Fact]
        public void Validate_WithPrettyPrint_NormalisesMacAndVid()
        {
            var mac = new FilterProperty(FilterType.SrcMac, "001a2b3c4d5e", null);
            var vid = new FilterProperty(FilterType.VID, "0x10", null);

            // Passing true makes Validate rewrite the value: the bare MAC comes back
            // colon-separated in upper case, and the hex VID 0x10 comes back as decimal 16.
            mac.Validate(true);
            vid.Validate(true);

            Assert.Equal("00:1A:2B:3C:4D:5E", mac.Value);
            Assert.Equal("16", vid.Value);
        }

        [Fact]
        public void GenerateEqual_SplitsThePrefixAndWritesHexAsDecimal()
        {
            // The third constructor argument is the prefix and reappears as the entry's Prefix;
            // EtherType hex 800 is written as 2048, and a VID entry carries the mask 4095.
            var ip = new FilterProperty(FilterType.IPDest, "10.1.0.0", 16).GenerateEqual();
            var etherType = new FilterProperty(FilterType.EtherType, "800", null).GenerateEqual();
            var vid = new FilterProperty(FilterType.VID, "100", null).GenerateEqual();

            Assert.Equal(("IPDest", "10.1.0.0", (ushort?)16), (ip.Field, ip.Value, ip.Prefix));
            Assert.Equal(("EtherType", "2048", (ushort?)null), (etherType.Field, etherType.Value, etherType.Prefix));
            Assert.Equal(("100", "4095"), (vid.Value, vid.Mask));
        }
    }
}
