/*
 * Checks that assigning a name already in use makes the setter store a different, unused one.
 * Networks, switches and ports are first wired together through the layout, LinkToNetwork and
 * AddPort, because uniqueness is judged among these relations. Uplinks are compared within the
 * collection they were built with.
 */
using System.Collections.ObjectModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Xunit;

namespace Vector.HardwareConfigurator.WPFInterface.Tests
{
    /// <summary>
    /// Renaming keeps names unique (StringExtensions.UniqueName): networks within the layout,
    /// segments within their network, ports across all segments of their network, uplinks among
    /// all uplinks.
    /// </summary>
    public class RenamingTests
    {
        [Fact]
        public void Rename_ToATakenName_GetsTheLowestFreeSuffix()
        {
            var layout = new Layout(new ObservableCollection<Network>());
            var network = new Network(layout, false, "Net");
            layout.Networks.Add(network);
            var other = new Network(layout, false, "Other");
            layout.Networks.Add(other);
            var first = new Switch("Switch");
            first.LinkToNetwork(network);
            var second = new Switch("Switch");
            second.LinkToNetwork(network);
            var port1 = new PhysicalPort(1, false);
            var port2 = new PhysicalPort(2, false);
            first.AddPort(port1);
            second.AddPort(port2);

            other.Name = "Net";
            port2.Name = "Port1";

            Assert.Equal("Net1", other.Name);
            // second is never renamed by hand, so Switch_1 comes from linking it beside first; a
            // taken network name gets a bare digit instead (Net1).
            Assert.Equal("Switch_1", second.Name);
            Assert.Equal("Port1_1", port2.Name);
        }

        [Fact]
        public void RenameUplink_StripsTheOldSuffixBeforeCounting()
        {
            var uplinks = new ObservableCollection<Uplink>();
            uplinks.Add(new Uplink(uplinks, "Uplink_1"));
            var uplink = new Uplink(uplinks, "Other");
            uplinks.Add(uplink);

            uplink.Name = "Uplink_1";

            // Uplink_1 is taken; the old suffix is dropped before counting, which gives Uplink_2
            // rather than Uplink_1_1.
            Assert.Equal("Uplink_2", uplink.Name);
        }
    }
}
