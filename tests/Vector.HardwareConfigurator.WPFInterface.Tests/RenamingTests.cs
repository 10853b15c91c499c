using System.Collections.ObjectModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Xunit;

namespace Vector.HardwareConfigurator.WPFInterface.Tests
{
    /// <summary>
    /// Renaming keeps names unique (StringExtensions.UniqueName). Networks, and with them segments
    /// and ports, hold WPF menu items and cannot be created under Mono, so the uplinks show it.
    /// </summary>
    public class RenamingTests
    {
        [Fact]
        public void RenameUplink_StripsTheOldSuffixBeforeCounting()
        {
            var uplinks = new ObservableCollection<Uplink>();
            uplinks.Add(new Uplink(uplinks, "Uplink_1"));
            var uplink = new Uplink(uplinks, "Other");
            uplinks.Add(uplink);

            uplink.Name = "Uplink_1";

            Assert.Equal("Uplink_2", uplink.Name);
        }
    }
}
