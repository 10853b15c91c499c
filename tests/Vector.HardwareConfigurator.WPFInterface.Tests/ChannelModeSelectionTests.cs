/*
 * Checks how a channel-mode collection picks and undoes a selection, and how one channel mode
 * rewrites an Ethernet configuration that none of its PHYs can run. Two shared PHY descriptions
 * supply the modes: one on DSUB with two full-duplex speeds, one on RJ45 that also offers
 * automatic speed. The selection tests fill a MyChannelModeCollection, call one of the SelectItem
 * overloads and compare ItemSelected by reference, so the same instance that was added must come
 * back. The compatibility tests build an EthChannel, run IsThereAPhyCompatibleWithMe and then read
 * the channel again, because the check changes its speed and negotiation list in place.
 */
using System.Collections.Generic;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Plugins;
using Vector.HardwareConfigurator.Plugins.CommonImplementations;
using Vector.Networkinterfaces.ConfigData.Eth;
using Xunit;

namespace Vector.HardwareConfigurator.WPFInterface.Tests
{
    /// <summary>
    /// The channel modes of a physical port: picking the mode a configuration names (a BASEBP connector
    /// takes the DSUB mode), falling back to the first, undoing a choice, and lowering a speed the PHY cannot run.
    /// </summary>
    public class ChannelModeSelectionTests
    {
        /// <summary>
        /// DSUB PHY of type ethernet with full duplex at 100 and 1000 only, so no mode built on it
        /// can run at Speed10MB.
        /// </summary>
        private static readonly IPHY Automotive = new Phy(PhyType.ethernet, Connector.DSUB, new List<Speed> { Speed.Fdx100, Speed.Fdx1000 }, false);
        /// <summary>
        /// RJ45 PHY of type rs that also lists RsAuto, which the Auto modes of the negotiated-speed
        /// test need.
        /// </summary>
        private static readonly IPHY Standard = new Phy(PhyType.rs, Connector.RJ45, new List<Speed> { Speed.RsAuto, Speed.Fdx100, Speed.Fdx1000 }, false);

        [Fact]
        public void SelectItem_PicksTheMatchingMode_ElseTheFirst_AndCancelGoesBackOneStep()
        {
            var master100 = new VChannelMode(Automotive, true, SpeedType.Speed100MB, BrClockType.Master);
            var slave1000 = new VChannelMode(Automotive, true, SpeedType.GSbMau, BrClockType.Slave);
            var modes = new MyChannelModeCollection(null);
            modes.AddItem(master100);
            modes.AddItem(slave1000);
            // slave1000 is added twice, yet the collection is expected to hold two entries when it
            // is counted after the undo.
            modes.AddItem(slave1000);

            // Speed, connector and clock all match slave1000 (GSbMau, DSUB, Slave), so that mode
            // is chosen.
            modes.SelectItem(SpeedType.GSbMau, ConnectorType.DSUB, BrClockType.Slave, AutoNegotiationCapability.AutoNegotiationSpeed);
            Assert.Same(slave1000, modes.ItemSelected);

            // No mode runs at Speed10MB, so nothing matches and the first entry added, master100,
            // is taken.
            modes.SelectItem(SpeedType.Speed10MB, ConnectorType.DSUB, BrClockType.Master, AutoNegotiationCapability.AutoNegotiationSpeed);
            Assert.Same(master100, modes.ItemSelected);

            // The undo goes back one step only, from master100 to the earlier slave1000, not back
            // to an empty selection.
            modes.CancelLastChanges();
            Assert.Same(slave1000, modes.ItemSelected);
            Assert.Equal(2, modes.ItemSource.Count);

            // The overload that also takes a PhyType falls back to the first entry in the same
            // way, and a single undo again restores slave1000.
            modes.SelectItem(SpeedType.Speed10MB, PhyType.ethernet, ConnectorType.DSUB, BrClockType.Master, AutoNegotiationCapability.AutoNegotiationSpeed);
            Assert.Same(master100, modes.ItemSelected);
            modes.CancelLastChanges();
            Assert.Same(slave1000, modes.ItemSelected);
        }

        [Fact]
        public void SelectItem_ABaseBPConnector_TakesTheDSUBMode()
        {
            var slave1000 = new VChannelMode(Automotive, true, SpeedType.GSbMau, BrClockType.Slave);
            var modes = new MyChannelModeCollection(null);
            modes.AddItem(new VChannelMode(Automotive, true, SpeedType.Speed100MB, BrClockType.Master));
            modes.AddItem(slave1000);

            // No mode has a BASEBP connector; the expectation is that BASEBP is treated like DSUB,
            // so slave1000 still matches on speed and clock.
            modes.SelectItem(SpeedType.GSbMau, ConnectorType.BASEBP, BrClockType.Slave, AutoNegotiationCapability.AutoNegotiationSpeed);

            Assert.Same(slave1000, modes.ItemSelected);
        }

        [Fact]
        public void SelectItem_WithNegotiatedSpeed_MatchesTheNegotiationCapability()
        {
            // Both modes are Auto and differ only in their second speed, so the speed argument
            // alone cannot tell them apart.
            var auto100 = new VChannelMode(Standard, true, SpeedType.Auto, SpeedType.Speed100MB);
            var auto1000 = new VChannelMode(Standard, true, SpeedType.Auto, SpeedType.GSbMau);
            var modes = new MyChannelModeCollection(null);
            modes.AddItem(auto100);
            modes.AddItem(auto1000);

            // No clock type is given; the capability SF1000BaseT decides, and it selects the Auto
            // mode whose second speed is GSbMau.
            modes.SelectItem(SpeedType.Auto, PhyType.rs, ConnectorType.RJ45, null, AutoNegotiationCapability.SF1000BaseT);

            Assert.Same(auto1000, modes.ItemSelected);
        }

        [Fact]
        public void IsThereAPhyCompatibleWithMe_LowersAnUnsupportedSpeedInTheConfiguration()
        {
            // The channel asks for GSbMau as master on DSUB with an SF1000BaseT capability, which
            // the only100 PHY below cannot run.
            var channel = new EthChannel
            {
                Speed = SpeedType.GSbMau,
                Connector = ConnectorType.DSUB,
                MasterSlave = BrClockType.Master,
                AutoNegotiationCapabilities = new List<AutoNegotiationCapability> { AutoNegotiationCapability.SF1000BaseT },
            };
            var only100 = new Phy(PhyType.ethernet, Connector.DSUB, new List<Speed> { Speed.Fdx100 }, false);

            // The result is false with an error text, and the channel passed to the constructor is
            // rewritten as well.
            bool compatible = new VChannelMode(channel, new List<IPHY> { only100 }).IsThereAPhyCompatibleWithMe(out string error);

            Assert.False(compatible);
            Assert.NotEmpty(error);
            // Traced: GSbMau is not among only100's speeds, so the speed drops to Speed100MB and
            // the capability list shrinks to the single SF100BaseT entry.
            Assert.Equal(SpeedType.Speed100MB, channel.Speed);
            Assert.Equal(AutoNegotiationCapability.SF100BaseT, Assert.Single(channel.AutoNegotiationCapabilities));
        }

        [Fact]
        public void IsThereAPhyCompatibleWithMe_LowersAHalfDuplexSpeedToAuto()
        {
            // Minimum speed with an HD100BaseT capability, checked against a PHY that lists only
            // RsAuto.
            var channel = new EthChannel
            {
                Speed = SpeedType.Minimum,
                Connector = ConnectorType.RJ45,
                AutoNegotiationCapabilities = new List<AutoNegotiationCapability> { AutoNegotiationCapability.HD100BaseT },
            };
            var onlyAuto = new Phy(PhyType.rs, Connector.RJ45, new List<Speed> { Speed.RsAuto }, false);

            bool compatible = new VChannelMode(channel, new List<IPHY> { onlyAuto }).IsThereAPhyCompatibleWithMe(out string error);

            Assert.False(compatible);
            // The error names the half-duplex speed that is given up; the channel ends at Auto
            // with no capability left.
            Assert.Contains("100 Mbit Half-Duplex", error);
            Assert.Equal(SpeedType.Auto, channel.Speed);
            Assert.Empty(channel.AutoNegotiationCapabilities);
        }
    }
}
