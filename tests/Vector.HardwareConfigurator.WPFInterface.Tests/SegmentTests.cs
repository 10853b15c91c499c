/*
 * Checks two segment settings: each switch keeps its own forwarding mode, and a direct link whose
 * bypass relays power on connected disables some of its properties. Enabled state is queried by
 * property name through GetPropertyIsEnabled.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Model.Utils;
using Vector.HardwareConfigurator.Plugins;
using Xunit;

namespace Vector.HardwareConfigurator.WPFInterface.Tests
{
    /// <summary>
    /// Segment settings in the property grid: a switch keeps its own forwarding mode; a direct link
    /// with connected bypass relays locks its link-transparency settings but not the relay states.
    /// </summary>
    public class SegmentTests
    {
        [Fact]
        public void SwitchMode_IsKeptPerSwitch()
        {
            var first = new Switch("First");
            var second = new Switch("Second");

            // Setting a different mode on second afterwards shows that the value is not shared
            // between switch instances.
            first.SwitchMode = FrameForwardType.BufferPerPort;
            second.SwitchMode = FrameForwardType.StoreAndForward;

            Assert.Equal(FrameForwardType.BufferPerPort, first.SwitchMode);
        }

        [Fact]
        public void DirectLinkWithConnectedRelays_LocksOnlyTheLinkTransparencySettings()
        {
            // Created only for its side effect: the instance is dropped once HardwareVariant is
            // set to the first VN5640 variant.
            new HardwareService(null) { HardwareVariant = new PluginAPIService().GetHWVariants("VN5640").First() };
            var layout = new Layout(new ObservableCollection<Network>());
            var network = new Network(layout, false, "Net");
            layout.Networks.Add(network);
            var link = new DirectLink("Link");
            link.LinkToNetwork(network);
            link.AddPort(new PhysicalPort(1, false));
            link.AddPort(new PhysicalPort(2, false));

            // With the relays Connected, Transparency and LTMasterSlave become read-only, while
            // PowerOnState and Name stay editable, so the relay state can still be changed back.
            link.PowerOnState = RelayPowerMode.Connected;

            Assert.False(link.GetPropertyIsEnabled("Transparency"));
            Assert.False(link.GetPropertyIsEnabled("LTMasterSlave"));
            Assert.True(link.GetPropertyIsEnabled("PowerOnState"));
            Assert.True(link.GetPropertyIsEnabled("Name"));
        }
    }
}
