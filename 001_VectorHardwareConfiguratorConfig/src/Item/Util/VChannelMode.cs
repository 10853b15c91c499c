/*
 * Models one Ethernet channel's mode and renders it as display text. Three constructors fill the
 * same properties from different sources: a PHY with a clock type, a PHY with an optional
 * negotiation speed, or a stored EthChannel with its list of available PHYs. ToString uses the
 * automotive format for the ethernet PHY type and the negotiation format for any other type, and
 * caches the result in mOutput. Only the EthChannel constructor sets mPhys and
 * mXmlChannelAttributes, which the compatibility check needs. That check lowers an unsupported
 * speed step by step and writes the new speed and negotiation capability back into the EthChannel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Plugins;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Util
{
    public class VChannelMode
    {
        /// <summary>
        /// Cached ToString result; empty means not built yet, so IsThereAPhyCompatibleWithMe clears
        /// it after changing Speed to force a rebuild.
        /// </summary>
        private string mOutput = string.Empty;
        private SpeedType? mAutoNegotiationSpeed;
        /// <summary>
        /// Only the EthChannel constructor sets this; DowngradeSpeed writes the corrected speed and
        /// capability list back into it.
        /// </summary>
        private EthChannel mXmlChannelAttributes;
        private List<IPHY> mPhys;

        public BrClockType? MasterSlave { get; private set; }

        public bool BROnly { get; private set; }

        public IEnumerable<SpeedType> AllSupportedSpeed { get; private set; }

        public ConnectorType Connector { get; private set; }

        public PhyType PhyType { get; private set; }

        public bool IsMultiPhy { get; private set; }

        public SpeedType Speed { get; private set; }

        public SpeedType? AutoNegotiationSpeed
        {
            get
            {
                return this.mAutoNegotiationSpeed;
            }

            // Setting a speed also refreshes AutoNegotiation through the public converter, which
            // throws for any speed it does not map, such as Auto or null.
            private set
            {
                this.mAutoNegotiationSpeed = value;
                AutoNegotiation = ConvertSpeedToNegotiationCapability(this.mAutoNegotiationSpeed);
            }
        }

        public AutoNegotiationCapability? AutoNegotiation { get; private set; }

        private bool DoAutoNegotiation
        {
            get { return Speed == SpeedType.Auto; }
        }

        private IPHY MyPhy
        {
            // Returns the first PHY whose type matches PhyType, or null if none does; it reads
            // mPhys, so it works only on instances built from an EthChannel.
            get { return mPhys.Where(x => x.PhyType == PhyType).FirstOrDefault(); }
        }

        public override string ToString()
        {
            // Only a non-empty result is cached; the empty string from the ethernet guard is
            // recomputed on every call.
            if (string.Empty.Equals(mOutput))
            {
                if (PhyType == PhyType.ethernet)
                {
                    // Without a clock setting or any supported speed the automotive text cannot be
                    // built; this also keeps the unseeded Aggregate in GetOutputForAutomotivePort
                    // away from an empty sequence. The second constructor never sets MasterSlave,
                    // so ethernet modes built by it always render empty.
                    if ((MasterSlave == null) || (AllSupportedSpeed.Count() == 0))
                    {
                        return string.Empty;
                    }

                    mOutput = GetOutputForAutomotivePort();
                }
                else
                {
                    mOutput = GetOutputForOtherPort();
                }
            }

            return mOutput;
        }

        public VChannelMode(IPHY phy, bool isMultiPhy, SpeedType speed, BrClockType clockType)
        {
            this.IsMultiPhy = isMultiPhy;
            this.PhyType = phy.PhyType;
            this.Connector = phy.ConnectorReal.Convert();
            this.Speed = speed;
            // BR-only means the PHY lists exactly one speed and that speed converts to Speed100MB.
            this.BROnly = (phy.Speeds.Count == 1 && phy.Speeds[0].Convert() == SpeedType.Speed100MB);
            // A deferred Select over phy.Speeds, so it is re-evaluated on each enumeration.
            this.AllSupportedSpeed = phy.Speeds.Select(x => x.Convert());
            this.MasterSlave = clockType;
            this.AutoNegotiationSpeed = speed;
        }

        public VChannelMode(IPHY phy, bool isMultiPhy, SpeedType speed, SpeedType? autoNegotiationSpeed = null)
        {
            this.IsMultiPhy = isMultiPhy;
            this.PhyType = phy.PhyType;
            this.Connector = phy.ConnectorReal.Convert();
            this.Speed = speed;
            // Without a negotiation speed the setter is skipped, leaving both AutoNegotiationSpeed
            // and AutoNegotiation null.
            if (autoNegotiationSpeed.HasValue)
            {
                this.AutoNegotiationSpeed = autoNegotiationSpeed;
            }
        }

        public VChannelMode(EthChannel xmlChannelAttributes, List<IPHY> phys)
        {
            this.mXmlChannelAttributes = xmlChannelAttributes;
            this.mPhys = phys;
            this.Speed = xmlChannelAttributes.Speed;
            this.Connector = xmlChannelAttributes.Connector;
            // More than one PHY marks the channel as multi-PHY, which adds a connector tag to the
            // display text.
            this.IsMultiPhy = phys.Count > 1;

            // The connector decides PhyType; any other connector leaves PhyType at its default and
            // sets neither MasterSlave nor any speeds.
            switch (this.Connector)
            {
                case ConnectorType.DSUB:
                case ConnectorType.BASEBP:
                    this.PhyType = PhyType.ethernet;
                    this.MasterSlave = xmlChannelAttributes.MasterSlave;
                    // MyPhy is read after PhyType is set, so the lookup uses the ethernet type; it
                    // throws if the list holds no PHY of that type.
                    this.AllSupportedSpeed = this.MyPhy.Speeds.Select(x => x.Convert());
                    break;
                case ConnectorType.RJ45:
                    this.PhyType = PhyType.rs;
                    // Each capability overwrites the previous one, so only the last listed one
                    // survives as AutoNegotiationSpeed; an empty list leaves it null.
                    foreach (var speedNegotiation in xmlChannelAttributes.AutoNegotiationCapabilities)
                    {
                        this.AutoNegotiationSpeed = this.ConvertSpeedToNegotiationCapability(speedNegotiation);
                    }

                    break;
            }
        }

        /// <summary>
        /// Returns true when Speed is Auto or listed by the matching PHY, with error empty.
        /// Otherwise it returns false, downgrades the speed and sets error to a message quoting the
        /// display text before and after the change.
        /// </summary>
        internal bool IsThereAPhyCompatibleWithMe(out string error)
        {
            string errorProvider = string.Empty;
            bool toValide = true;
            if ((this.Speed != SpeedType.Auto) && !this.MyPhy.Speeds.Contains(this.Speed.Convert()))
            {
                toValide = false;
                errorProvider += "Configured value ' " + this.ToString() + "' ";
                DowngradeSpeed();
                // ToString cached the old text while the first half of the message was built, so
                // the cache is cleared before the corrected text is rendered.
                this.mOutput = string.Empty;
                errorProvider += "was automatically corrected to  '" + this.ToString() + "'";
            }

            error = errorProvider;
            return toValide;
        }

        /// <summary>
        /// Removes the current speed's capability from the stored channel, moves Speed to the next
        /// lower speed the PHY lists, then writes the speed back and adds its capability. One chain
        /// runs Maximum, GSbMau, Speed100MB, Speed10MB, Auto; the half-duplex chain runs
        /// Speed1000MBHalf, Minimum, Speed10MB1PPB14, Auto. If no lower speed is listed or the
        /// speed has no case, Speed stays unchanged and its capability is added back. Example:
        /// Maximum on a PHY listing only 100MB and 10MB becomes Speed100MB, with F1000BaseT removed
        /// and SF100BaseT added.
        /// </summary>
        private void DowngradeSpeed()
        {
            this.mXmlChannelAttributes.AutoNegotiationCapabilities.Remove(this.ConvertSpeedToNegotiationCapability(this.Speed));
            switch (this.Speed)
            {
                case SpeedType.Maximum: // 10G
                    if (this.MyPhy.Speeds.Contains(SpeedType.GSbMau.Convert()))
                    {
                        this.Speed = SpeedType.GSbMau;
                    }
                    else if (this.MyPhy.Speeds.Contains(SpeedType.Speed100MB.Convert()))
                    {
                        this.Speed = SpeedType.Speed100MB;
                    }
                    else if (this.MyPhy.Speeds.Contains(SpeedType.Speed10MB.Convert()))
                    {
                        this.Speed = SpeedType.Speed10MB;
                    }
                    else if (this.MyPhy.Speeds.Contains(SpeedType.Auto.Convert()))
                    {
                        this.Speed = SpeedType.Auto;
                    }

                    break;
                case SpeedType.GSbMau: // 1G
                    if (this.MyPhy.Speeds.Contains(SpeedType.Speed100MB.Convert()))
                    {
                        this.Speed = SpeedType.Speed100MB;
                    }
                    else if (this.MyPhy.Speeds.Contains(SpeedType.Speed10MB.Convert()))
                    {
                        this.Speed = SpeedType.Speed10MB;
                    }
                    else if (this.MyPhy.Speeds.Contains(SpeedType.Auto.Convert()))
                    {
                        this.Speed = SpeedType.Auto;
                    }

                    break;
                case SpeedType.Speed100MB:
                    if (this.MyPhy.Speeds.Contains(SpeedType.Speed10MB.Convert()))
                    {
                        this.Speed = SpeedType.Speed10MB;
                    }
                    else if (this.MyPhy.Speeds.Contains(SpeedType.Auto.Convert()))
                    {
                        this.Speed = SpeedType.Auto;
                    }

                    break;
                case SpeedType.Speed10MB:
                    if (this.MyPhy.Speeds.Contains(SpeedType.Auto.Convert()))
                    {
                        this.Speed = SpeedType.Auto;
                    }

                    break;

                case SpeedType.Speed1000MBHalf:
                    if (this.MyPhy.Speeds.Contains(SpeedType.Minimum.Convert()))
                    {
                        this.Speed = SpeedType.Minimum;
                    }
                    else if (this.MyPhy.Speeds.Contains(SpeedType.Speed10MB1PPB14.Convert()))
                    {
                        this.Speed = SpeedType.Speed10MB1PPB14;
                    }
                    else if (this.MyPhy.Speeds.Contains(SpeedType.Auto.Convert()))
                    {
                        this.Speed = SpeedType.Auto;
                    }

                    break;
                case SpeedType.Minimum: // 100M
                    if (this.MyPhy.Speeds.Contains(SpeedType.Speed10MB1PPB14.Convert()))
                    {
                        this.Speed = SpeedType.Speed10MB1PPB14;
                    }
                    else if (this.MyPhy.Speeds.Contains(SpeedType.Auto.Convert()))
                    {
                        this.Speed = SpeedType.Auto;
                    }

                    break;
                case SpeedType.Speed10MB1PPB14:
                    if (this.MyPhy.Speeds.Contains(SpeedType.Auto.Convert()))
                    {
                        this.Speed = SpeedType.Auto;
                    }

                    break;
            }

            // The stored channel always receives the final speed, even when no lower speed was
            // found.
            this.mXmlChannelAttributes.Speed = this.Speed;
            // Auto has no negotiation capability, so nothing is added for it.
            if (this.Speed != SpeedType.Auto)
            {
                this.mXmlChannelAttributes.AutoNegotiationCapabilities.Add(this.ConvertSpeedToNegotiationCapability(this.Speed));
            }
        }

        /// <summary>
        /// Maps a negotiation capability back to its speed, the exact inverse of the public
        /// overload; unmapped capabilities throw.
        /// </summary>
        private SpeedType? ConvertSpeedToNegotiationCapability(AutoNegotiationCapability speed)
        {
            switch (speed)
            {
                case AutoNegotiationCapability.SF10BaseT:
                    return SpeedType.Speed10MB;
                case AutoNegotiationCapability.SF100BaseT:
                    return SpeedType.Speed100MB;
                case AutoNegotiationCapability.SF1000BaseT:
                    return SpeedType.GSbMau;
                case AutoNegotiationCapability.HD10BaseT:
                    return SpeedType.Speed10MB1PPB14;
                case AutoNegotiationCapability.HD100BaseT:
                    return SpeedType.Minimum;
                case AutoNegotiationCapability.HD1000BaseT:
                    return SpeedType.Speed1000MBHalf;
                case AutoNegotiationCapability.F1000BaseT:
                    return SpeedType.Maximum;
                case AutoNegotiationCapability.F2500BaseT:
                    return SpeedType.Speed1PPb6_G;
                case AutoNegotiationCapability.F5000BaseT:
                    return SpeedType.Speed1PPb5_G;
                default:
                    throw new Exception("Speed with value " + speed + " unexpected in method ConvertSpeedToNegotiationCapability");
            }
        }

        /// <summary>
        /// Switching on the nullable speed sends null and Auto to the default branch, so both
        /// throw.
        /// </summary>
        public AutoNegotiationCapability ConvertSpeedToNegotiationCapability(SpeedType? speed)
        {
            switch (speed)
            {
                case SpeedType.Speed10MB:
                    return AutoNegotiationCapability.SF10BaseT;
                case SpeedType.Speed10MB1PPB14:
                    return AutoNegotiationCapability.HD10BaseT;
                case SpeedType.Speed100MB:
                    return AutoNegotiationCapability.SF100BaseT;
                case SpeedType.GSbMau:
                    return AutoNegotiationCapability.SF1000BaseT;
                case SpeedType.Minimum:
                    return AutoNegotiationCapability.HD100BaseT;
                case SpeedType.Speed1000MBHalf:
                    return AutoNegotiationCapability.HD1000BaseT;
                case SpeedType.Maximum:
                    return AutoNegotiationCapability.F1000BaseT;
                case SpeedType.Speed1PPb6_G:
                    return AutoNegotiationCapability.F2500BaseT;
                case SpeedType.Speed1PPb5_G:
                    return AutoNegotiationCapability.F5000BaseT;
                default:
                    throw new Exception("Speed with value " + speed + " unexpected in method ConvertSpeedToNegotiationCapability");
            }
        }

        /// <summary>
        /// Gives the numeric text placed before Base-T1 in the automotive label; only these four
        /// speeds are accepted.
        /// </summary>
        public static string ConvertDSUBSpeed(SpeedType speed)
        {
            switch (speed)
            {
                case SpeedType.Speed10MB:
                    return "10";
                case SpeedType.Speed100MB:
                    return "100";
                case SpeedType.GSbMau:
                    return "1000";
                case SpeedType.Maximum:
                    return "10000";
                default:
                    throw new Exception("Speed with value " + speed + " unexpected for ConvertDSUBSpeed");
            }
        }

        /// <summary>
        /// Returns empty for null; every listed speed, Auto included, gets a readable label, and
        /// anything else throws.
        /// </summary>
        private string ConvertRJ45Speed(SpeedType? speed)
        {
            if (speed == null)
            {
                return string.Empty;
            }

            switch (speed)
            {
                case SpeedType.Auto:
                    return "Auto";
                case SpeedType.Speed10MB:
                    return "10 Mbit";
                case SpeedType.Speed100MB:
                    return "100 Mbit";
                case SpeedType.GSbMau:
                    return "1 Gbit";
                case SpeedType.Speed10MB1PPB14:
                    return "10 Mbit Half-Duplex";
                case SpeedType.Minimum:
                    return "100 Mbit Half-Duplex";
                case SpeedType.Speed1000MBHalf:
                    return "1 Gbit Half-Duplex";
                case SpeedType.Speed1PPb6_G:
                    return "2.5 Gbit";
                case SpeedType.Speed1PPb5_G:
                    return "5 Gbit";
                case SpeedType.Maximum:
                    return "10 Gbit";
                default:
                    throw new Exception("Speed with value " + speed + " unexpected for ConvertRJ45Speed");
            }
        }

        /// <summary>
        /// With an Auto clock every supported speed is listed: speeds 100MB and GSbMau give "IEEE
        /// 100/1000Base-T1, Master/Slave Auto Detect". Otherwise only Speed is shown, followed by
        /// the clock type's enum name. " (BR)" is appended for BR-only PHYs and " (DSUB)" for
        /// multi-PHY channels.
        /// </summary>
        private string GetOutputForAutomotivePort()
        {
            // ConvertDSUBSpeed throws outside its four cases, so with an Auto clock every listed
            // PHY speed must be one of them.
            string localOutPut = "IEEE "
                + (this.MasterSlave == BrClockType.Auto ? this.AllSupportedSpeed.Select(ConvertDSUBSpeed)
                    .Aggregate((a, b) => a + "/" + b) : ConvertDSUBSpeed(this.Speed))
                + "Base-T1" + (this.BROnly ? " (BR)" : string.Empty);
            localOutPut += ", " + (this.MasterSlave == BrClockType.Auto ? "Master/Slave Auto Detect" : this.MasterSlave.ToString());
            localOutPut += this.IsMultiPhy ? " (DSUB)" : string.Empty;

            return localOutPut;
        }

        /// <summary>
        /// Builds the negotiation text, using isOverridden to record whether an opening parenthesis
        /// was written so that exactly one closing one follows. Examples: Auto restricted to
        /// Speed100MB on multi-PHY gives "Auto-Negotiation (restricted to 100 Mbit - RJ45)"; GSbMau
        /// on one PHY gives "No-Negotiation (1 Gbit)"; unrestricted Auto on multi-PHY gives
        /// "Auto-Negotiation (RJ45)".
        /// </summary>
        private string GetOutputForOtherPort()
        {
            bool isOverridden = false;
            string localOutPut = string.Empty;
            if (this.DoAutoNegotiation)
            {
                localOutPut += "Auto-Negotiation ";
                if (this.Speed == SpeedType.Auto && this.DoAutoNegotiation)
                {
                    if (this.AutoNegotiationSpeed.HasValue)
                    {
                        localOutPut += "(restricted to " + this.ConvertRJ45Speed(this.AutoNegotiationSpeed);
                        isOverridden = true;
                    }
                }
            }
            else
            {
                localOutPut += "No-Negotiation ";
                if (this.Speed != SpeedType.Auto)
                {
                    localOutPut += "(" + this.ConvertRJ45Speed(this.Speed);
                    isOverridden = true;
                }
            }

            // The connector tag either opens the parenthesis itself or joins the existing one with
            // a dash.
            if (this.IsMultiPhy)
            {
                if (!isOverridden)
                {
                    localOutPut += "(";
                    isOverridden = true;
                }
                else
                {
                    localOutPut += " - ";
                }

                localOutPut += "RJ45";
            }

            if (isOverridden)
            {
                localOutPut += ")";
            }

            return localOutPut;
        }
    }
}
