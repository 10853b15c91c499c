/*
 * Checks whether a saved hardware configuration fits the hardware variant of a device. The
 * file-based Validate builds a serial-number-to-variant map from the XL API once per instance,
 * loads the configuration, and marks each given device compatible or not. The other Validate
 * checks a supplied configuration against a supplied variant and returns the error messages. Both
 * overloads assign mConfiguration, which IsCompatible reads. A configuration fits when every
 * Ethernet channel with a port reference finds a device channel on the same port, and VChannelMode
 * finds a PHY compatible with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.Model;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Plugins;
using Vector.HardwareConfigurator.XLApi;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Common
{
    public class ConfigurationVersusVariantValidator
    {
        /// <summary>
        /// Filled only on the first Validate call that finds devices, so devices that appear later
        /// map to a null variant.
        /// </summary>
        Dictionary<int, IHWVariant> mDeviceSerialNumberVariantDictionary = new Dictionary<int, IHWVariant>();
        private readonly IXlApiService mXlApiService;

        public ConfigurationVersusVariantValidator(IXlApiService xlApiService)
        {
            mXlApiService = xlApiService;
        }


        /// <summary>
        /// Shared by both Validate paths; it must be set before IsCompatible runs.
        /// </summary>
        private HardwareConfiguration mConfiguration;
        public string FilePath { get { return mFilePath; } set { mFilePath = value; } }
        private string mFilePath = string.Empty;

        /// <summary>
        /// Only Item1, the configuration file path, and Item4, the devices with a flag, are used.
        /// Each result keeps the device and its flag and adds the compatibility result.
        /// </summary>
        public List<Tuple<XL_DEVICE, bool, bool>> Validate(Tuple<string/*absolute file path*/, string, int, List<Tuple<XL_DEVICE, bool>>> item)
        {
            InitDictionary();

            List<Tuple<XL_DEVICE, bool, bool>> returnList = new List<Tuple<XL_DEVICE, bool, bool>>();
            mConfiguration = Serialization.Deserialize(item.Item1, true);


            List<Tuple<XL_DEVICE, bool>> devices = item.Item4;
            foreach (var device in devices)
            {
                List<string> error;
                // The error messages are dropped here; only the yes or no result is kept per
                // device.
                returnList.Add(new Tuple<XL_DEVICE, bool, bool>(device.Item1, device.Item2, IsCompatible(device.Item1.SerialNumber, out error)));

            }

            return returnList;
        }

        /// <summary>
        /// Works without the device map, so no XL API calls are made on this path.
        /// </summary>
        public bool Validate(HardwareConfiguration configuration, IHWVariant variant, out List<string> error)
        {
            mConfiguration = configuration;
            return IsCompatible(variant, out error);
        }

        private void InitDictionary()
        {
            // When no capable devices are found, the map stays empty and is rebuilt on the next
            // call.
            if (mDeviceSerialNumberVariantDictionary.Count != 0)
                return;
            var pluginAPIService = new PluginAPIService();
            IHWVariant associatedVariant = null;

            List<Tuple<XL_DEVICE, bool>> allCapableDevices = mXlApiService.GetAllV3CapableDevices();

            foreach (var device in allCapableDevices)
            {
                associatedVariant = null;
                try
                {
                    List<Tuple<uint, uint>> hwRevision = mXlApiService.GetHWRevision(device.Item1.HwType, device.Item1.SerialNumber);

					// Prefers the variant that matches the hardware revision, otherwise the first
					// variant for the device type; FirstOrDefault may give null.
					associatedVariant = pluginAPIService.GetHWVariant(device.Item1.HwType.ToString(), hwRevision) ?? pluginAPIService.GetHWVariants(device.Item1.HwType.ToString()).FirstOrDefault();
                }
                catch (XLApi.DeviceNotFoundException)
                {

                    // If the device disappears before its revision can be read, the first variant
                    // of its type is used.
                    associatedVariant = pluginAPIService.GetHWVariants(device.Item1.HwType.ToString()).FirstOrDefault();
                }
                // Dictionary.Add throws if two devices report the same serial number.
                mDeviceSerialNumberVariantDictionary.Add(device.Item1.SerialNumber, associatedVariant);
            }

        }

        IHWVariant GetVariantAssociatedToSerialNumber(int serialNumber)
        {
            IHWVariant device = null;
            // TryGetValue leaves device null for an unknown serial number; a null variant fails
            // every channel that has a port reference.
            mDeviceSerialNumberVariantDictionary.TryGetValue(serialNumber, out device);
            return device;

        }




        private bool IsCompatible(int serialNumber, out List<string> allError)
        {

            IHWVariant associatedVariant = GetVariantAssociatedToSerialNumber(serialNumber);

            return IsCompatible(associatedVariant, out allError);

        }

        /// <summary>
        /// Returns true when every Ethernet channel with a port reference fits the variant; each
        /// mismatch adds one message to allError.
        /// </summary>
        private bool IsCompatible(IHWVariant variant, out List<string> allError)
        {
            allError = new List<string>();
            bool hasMismatch = false;
            foreach (ConfigurationBase config in mConfiguration.Configurations.EmptyIfNull())
            {
                // Only VectorInterfaceConfiguration entries are checked; other configuration types
                // never cause a mismatch.
                if (config as VectorInterfaceConfiguration != null)
                {
                    VectorInterfaceConfiguration vic = config as VectorInterfaceConfiguration;
                    foreach (EthChannel channel in vic.EthernetConfiguration.EthChannels.EmptyIfNull())
                    {
                        string error = "";
                        // Physical port numbers start at 1 and variant PortIDs start at 0, so
                        // physical port 2 is matched with PortID 1.
                        var XMLChannelPortNumber = channel.PhysicalPortNumber - 1;
                        var portRef = channel.PortRef;
                        // Channels without a port reference are skipped, so a configuration with
                        // none of them is always compatible.
                        if (portRef != null)
                        {
                            if (!AreXMLChannelAttributesCompatibleWithDeviceChannelAttributes(channel,
                                                                                             variant == null ? null : variant.Channels.Where(x => x.PortID == XMLChannelPortNumber).FirstOrDefault(),
                                                                                             out error))
                            {

                                var port = mConfiguration.GetPortByRef(portRef);
                                // For example, a mismatch on port "Eth1" at physical port 2 gives
                                // "Port 'Eth1' [2]: " followed by the PHY error.
                                allError.Add(string.Format("Port '{0}' [{1}]: ", port.Name, channel.PhysicalPortNumber) + error);
                                hasMismatch = true;
                            }
                        }
                    }
                }
            }
            return !hasMismatch;
        }


        /// <summary>
        /// Accepts the device channel when any of its PHYs lists the channel's speed after
        /// EnumMapping converts it.
        /// </summary>
        private bool AreXMLChannelAttributesCompatibleWithDeviceChannelAttributes(EthChannel xmlChannelAttributes, IChannel deviceChannelAttributes)
        {

            if (deviceChannelAttributes == null)
                return false;

            foreach (var phy in deviceChannelAttributes.PHYs)
            {
                if (phy.Speeds.Contains(EnumMapping.Convert(xmlChannelAttributes.Speed)))
                    return true;

            }
            return false;
        }
        private bool AreXMLChannelAttributesCompatibleWithDeviceChannelAttributes(EthChannel xmlChannelAttributes, IChannel deviceChannelAttributes, out string error)
        {
            error = "";
            if (deviceChannelAttributes == null)
            {
                error = "Device attribute is null!";
                return false;
            }

            // The PHY matching and its error text come from VChannelMode.
            var chanMode = new VChannelMode(xmlChannelAttributes, deviceChannelAttributes.PHYs);


            if (!chanMode.IsThereAPhyCompatibleWithMe(out error))
                return false;
            return true;
        }




    }


}
