/*
 * Builds and keeps the set of physical ports for the current hardware variant, together with the
 * channel modes each port offers. The constructor loads the variant and subscribes to its change
 * event. Each load resets the port limits, empties the set and rebuilds it from the
 * network-assignable channels. Listeners see MaxAvailablePortsChanged, then Cleared, then one
 * PortAdded per new port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Plugins;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    public class PhysicalPortDictionaryService : IPortDictionaryService
    {
        public event EventHandler MaxAvailablePortsChanged;
        public event EventHandler<PhysicalPort> PortAdded;
        public event EventHandler Cleared;

        /// <summary>
        /// Duplicates are judged by PhysicalPort's Equals and GetHashCode, as with any HashSet.
        /// </summary>
        private readonly HashSet<PhysicalPort> mAllPhysicalPorts = new HashSet<PhysicalPort>();
        private readonly IHardwareService mHardwareService;

        public int MaxAvailableVirtualPort { get; private set; }
        public int MaxAvailablePhysicalPort { get; private set; }

        public PhysicalPortDictionaryService(IHardwareService hardwareService)
        {
            mHardwareService = hardwareService;
            // This first load runs before outside code can subscribe, so its events reach no
            // listener; read the properties and GetPhysicalPort instead.
            LoadVariant(mHardwareService.HardwareVariant);
            mHardwareService.HardwareVariantChanged += MHardwareService_HardwareVariantChanged;
        }

        /// <summary>
        /// Returns false and raises no PortAdded for a port already in the set.
        /// </summary>
        public bool AddPhysicalPort(PhysicalPort physicalPort)
        {
            // Set ensures, that only unique ports are stored
            if (!mAllPhysicalPorts.Add(physicalPort))
                return false;

            PortAdded?.Invoke(this, physicalPort);
            return true;
        }

        public void ClearDictionary()
        {
            mAllPhysicalPorts.Clear();
            Cleared?.Invoke(this, new EventArgs());
        }

        public PhysicalPort GetPhysicalPort(int physicalPortNumber)
        {
            // Returns the first port with that number, or the default of PhysicalPort when none
            // matches.
            return mAllPhysicalPorts.FirstOrDefault(pp => pp.PhysicalPortNumberAsInt == physicalPortNumber);
        }

        private void LoadVariant(IHWVariant variant)
        {
            // A null variant leaves the previous limits and ports untouched.
            if (variant == null)
                return;

            // A count the variant does not report gives a limit of 0.
            MaxAvailablePhysicalPort = variant.NumberOfPhysicalPortsPerDevice ?? 0;
            MaxAvailableVirtualPort = variant.NumberOfVirtualPortsPerDevice ?? 0;

            MaxAvailablePortsChanged?.Invoke(this, new EventArgs());

            ClearDictionary();

            foreach (var channel in variant.Channels)
            {
                if (!channel.AssignableToNetwork)
                    continue;

                // Port numbers are one-based, so PortID 0 becomes port 1. Twinkle is off only for
                // PortIDs listed in PortWithoutTwinkle.
                var phyPort = new PhysicalPort(channel.PortID + 1, variant.SupportsVLAN, channel.Name)
                {
                    SupportTwinkle = !variant.PortWithoutTwinkle.Contains(channel.PortID),
                };
                // The port is added, and PortAdded raised, before its modes are filled in, so a
                // listener sees an empty ChannelMode list at that point.
                AddPhysicalPort(phyPort);

                foreach (var phy in channel.PHYs)
                {
                    phyPort.SupportLegacyMode |= phy.LegacyMode;
                    // With more than one PHY on the channel, each mode's text names its connector (DSUB or RJ45).
                    bool isMultiPhy = channel.PHYs.Count > 1;
                    if (phy.PhyType == PhyType.ethernet)
                    {
                        // Each Ethernet speed yields one mode per BrClockType value, but Auto is
                        // kept only for the first speed. With two speeds and three BrClockType
                        // values, that gives 3 + 2 = 5 modes.
                        bool autoSpeedAlreadyAdded = false;
                        foreach (var eth in phy.Speeds)
                        {
                            foreach (BrClockType masterType in Enum.GetValues(typeof(BrClockType)))
                            {
                                if (masterType == BrClockType.Auto)
                                {
                                    if (autoSpeedAlreadyAdded)
                                        continue;
                                    autoSpeedAlreadyAdded = true;
                                }

                                var mode = new VChannelMode(phy, isMultiPhy, EnumMapping.Convert(eth), masterType);
                                phyPort.ChannelMode.ItemSource.Add(mode);
                            }
                        }
                    }
                    else if (phy.PhyType == PhyType.rs)
                    {
                        List<Networkinterfaces.ConfigData.Eth.Speed> strippedSpeedList = new List<Networkinterfaces.ConfigData.Eth.Speed>();
                        foreach (var speed in phy.Speeds)
                        {
                            // Speeds whose enum name starts with hdx, in any letter case, are
                            // dropped before any RS mode is made.
                            if (!speed.ToString().ToLower().StartsWith("hdx"))
                            {
                                strippedSpeedList.Add(speed);
                            }
                        }

                        foreach (var speed in strippedSpeedList)
                        {
                            // RsAuto pairs with every remaining speed, including itself, which
                            // gives a mode with no second speed. kRsAutoFDX1000 also adds two
                            // extra Auto modes ahead of its own pair. For RsAuto, kRsAutoFDX100,
                            // kRsAutoFDX1000, X this gives six modes under RsAuto, none for the
                            // two FDX speeds and one for X: seven in all.
                            if (speed == Networkinterfaces.ConfigData.Eth.Speed.RsAuto)
                            {
                                foreach (var ss in strippedSpeedList)
                                {
                                    if (ss == Networkinterfaces.ConfigData.Eth.Speed.kRsAutoFDX1000)
                                    {
                                        var vChannelMode = new VChannelMode(phy, isMultiPhy, SpeedType.Auto, SpeedType.Speed100MB);
                                        phyPort.ChannelMode.ItemSource.Add(vChannelMode);
                                        var vChannelMode2 = new VChannelMode(phy, isMultiPhy, SpeedType.Auto, SpeedType.GSbMau);
                                        phyPort.ChannelMode.ItemSource.Add(vChannelMode2);
                                    }
                                    VChannelMode vChannelMode1 = new VChannelMode(phy, isMultiPhy, EnumMapping.Convert(speed), ss != speed ? (SpeedType?)EnumMapping.Convert(ss) : null);
                                    phyPort.ChannelMode.ItemSource.Add(vChannelMode1);
                                }
                            }
                            else if (speed != Networkinterfaces.ConfigData.Eth.Speed.kRsAutoFDX100
                                && speed != Networkinterfaces.ConfigData.Eth.Speed.kRsAutoFDX1000)
                            {
                                VChannelMode vChannelMode = new VChannelMode(phy, isMultiPhy, EnumMapping.Convert(speed), null);
                                phyPort.ChannelMode.ItemSource.Add(vChannelMode);
                            }
                        }
                    }
                }

                // Runs once per port after all its PHYs are processed, selecting the first mode
                // added.
                phyPort.ChannelMode.SelectItem(0);
            }
        }

        private void MHardwareService_HardwareVariantChanged(object sender, EventArgs e)
        {
            LoadVariant(mHardwareService.HardwareVariant);
        }
    }
}
