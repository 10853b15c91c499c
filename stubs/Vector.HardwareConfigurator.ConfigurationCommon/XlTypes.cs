// Stand-in for the maker's assembly Vector.HardwareConfigurator.ConfigurationCommon: a plain
// replacement holding only what the configuration program calls.
using System;
using System.Collections.Generic;
using Vector.Networkinterfaces.ConfigData.Device;
using XlDeviceAccess.Contracts;

namespace Vector.HardwareConfigurator.ConfigurationCommon
{
    /// <summary>
    /// Type of an interface device. A name is also the class name of the device's configuration
    /// (Model.AbstractDataModel) and the type name the plug-in API knows.
    /// </summary>
    public enum XL_HWTYPE
    {
        XlHwTypeUndefined,
        VN5640,
        VN5620,
    }

    /// <summary>Identifies one device: its type and serial number.</summary>
    public class XL_DEVICE
    {
        public XL_DEVICE(XL_HWTYPE hwType, int serialNumber)
        {
            HwType = hwType;
            SerialNumber = serialNumber;
        }

        public XL_HWTYPE HwType { get; set; }

        public int SerialNumber { get; set; }

        public override string ToString() => HwType + " (" + SerialNumber + ")";
    }

    /// <summary>
    /// Access to the interface devices through the XL driver: selects the current device by type
    /// and index, reads its identity, reads and writes its configuration, makes its ports blink.
    /// </summary>
    public interface IXlApiService
    {
        /// <summary>Type of the current device.</summary>
        XL_HWTYPE HwType { get; set; }

        /// <summary>Index of the current device among the devices of its type; null before one is chosen.</summary>
        int? DevIndex { get; set; }

        /// <summary>The type of that name, or <see cref="XL_HWTYPE.XlHwTypeUndefined"/>.</summary>
        XL_HWTYPE ToHwTypeNum(string hwTypeName);

        /// <summary>True when the current device is connected.</summary>
        bool IsDeviceConnected();

        /// <summary>True when a device of the type with that serial number (-1: any) is connected.</summary>
        bool IsDeviceConnected(XL_HWTYPE hwType, int serialNumber);

        /// <summary>The connected devices that can hold a configuration, each with whether it runs it (V3 Ethernet mode).</summary>
        List<Tuple<XL_DEVICE, bool>> GetAllV3CapableDevices();

        /// <summary>Revision of the current device's hardware parts.</summary>
        List<Tuple<uint, uint>> GetHWRevision();

        List<Tuple<uint, uint>> GetHWRevision(XL_HWTYPE hwType, int serialNumber);

        uint GetArticleNumber();

        int GetSerialNumber();

        /// <summary>How the host reaches the current device.</summary>
        ConnectionType GetConnectionInfo();

        /// <summary>The configuration stored on the current device.</summary>
        Config ReadGpbConfiguration();

        /// <summary>The configuration stored on the current device, as written (empty when it holds none).</summary>
        byte[] ReadGpbConfigurationAsBuffer();

        /// <summary>Stores a configuration on the current device; null resets it to factory state.</summary>
        void WriteGpbConfiguration(byte[] configuration);

        /// <summary>Makes the device with that serial number current; false when no such device is connected.</summary>
        bool SetHwTypeAndIndex(int serialNumber);

        /// <summary>Switches the current device in (true) or out of V3 Ethernet mode.</summary>
        void SwitchEthernetVersion(bool v3);

        /// <summary>Makes a port (zero-based) of the current device blink.</summary>
        void TwinklePort(int port);

        /// <summary>Makes all ports of the device blink.</summary>
        void TwinklePorts(XL_DEVICE device);
    }
}
