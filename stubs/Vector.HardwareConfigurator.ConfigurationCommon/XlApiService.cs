// Stand-in for the XL driver and the interface devices behind IXlApiService: a plain stand-in
// device kept in memory, the connected ones listed in ConnectedDevices.txt. It is no driver; it lets the
// configuration program run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Google.Protobuf;
using Vector.HardwareConfigurator.XLApi;
using Vector.Networkinterfaces.ConfigData.Device;
using XlDeviceAccess.Contracts;

namespace Vector.HardwareConfigurator.ConfigurationCommon
{
    /// <summary>
    /// A stand-in interface device: its identity, its connection, and the configuration bytes
    /// written to it.
    /// </summary>
    public class XlDevice
    {
        public XlDevice(XL_HWTYPE hwType, int hwIndex, int serialNumber)
        {
            HwType = hwType;
            HwIndex = hwIndex;
            SerialNumber = serialNumber;
        }

        public XL_HWTYPE HwType { get; }

        /// <summary>Index among the connected devices of the same type.</summary>
        public int HwIndex { get; }

        public int SerialNumber { get; }

        public uint ArticleNumber { get; set; }

        /// <summary>Revision of the hardware parts (part, revision).</summary>
        public List<Tuple<uint, uint>> Revision { get; set; } = new List<Tuple<uint, uint>>();

        public ConnectionType ConnectionType { get; set; } = ConnectionType.Usb;

        public bool IsConnected { get; set; } = true;

        public bool IsV3Capable { get; set; } = true;

        /// <summary>True while the device runs in V3 Ethernet mode, the one that holds a configuration.</summary>
        public bool IsV3 { get; set; }

        /// <summary>The stored configuration; empty after a factory reset.</summary>
        public byte[] Configuration { get; set; } = new byte[0];

        /// <summary>The ports (zero-based) asked to blink, in order; -1 for all ports.</summary>
        public List<int> TwinkledPorts { get; } = new List<int>();

        public XL_DEVICE ToXlDevice() => new XL_DEVICE(HwType, SerialNumber);
    }

    /// <summary>
    /// <see cref="IXlApiService"/> over a set of stand-in devices. Calls on the current device
    /// throw <see cref="DeviceNotFoundException"/> when no connected device has the current type
    /// and index.
    /// </summary>
    public class XlApiService : IXlApiService
    {
        /// <summary>The settings file beside this assembly that lists the connected devices.</summary>
        private const string DevicesFile = "ConnectedDevices.txt";

        private readonly List<XlDevice> mDevices;

        /// <summary>
        /// The connected devices are those of <see cref="DevicesFile"/>: one a line, type, index and serial
        /// number separated by commas; lines starting with # are comments.
        /// </summary>
        public XlApiService()
            : this(File.ReadAllLines(Path.Combine(Path.GetDirectoryName(typeof(XlApiService).Assembly.Location), DevicesFile))
                       .Where(line => !string.IsNullOrWhiteSpace(line) && !line.StartsWith("#"))
                       .Select(line => line.Split(','))
                       .Select(fields => new XlDevice((XL_HWTYPE)Enum.Parse(typeof(XL_HWTYPE), fields[0].Trim()), int.Parse(fields[1]), int.Parse(fields[2])))
                       .ToArray())
        {
        }

        public XlApiService(params XlDevice[] devices)
        {
            mDevices = devices.ToList();
        }

        public XL_HWTYPE HwType { get; set; }

        public int? DevIndex { get; set; }

        public XL_HWTYPE ToHwTypeNum(string hwTypeName)
        {
            return Enum.GetNames(typeof(XL_HWTYPE)).Contains(hwTypeName) ? (XL_HWTYPE)Enum.Parse(typeof(XL_HWTYPE), hwTypeName) : XL_HWTYPE.XlHwTypeUndefined;
        }

        public bool IsDeviceConnected()
        {
            return FindCurrent() != null;
        }

        public bool IsDeviceConnected(XL_HWTYPE hwType, int serialNumber)
        {
            return Find(hwType, serialNumber) != null;
        }

        public List<Tuple<XL_DEVICE, bool>> GetAllV3CapableDevices()
        {
            return mDevices.Where(d => d.IsConnected && d.IsV3Capable).Select(d => Tuple.Create(d.ToXlDevice(), d.IsV3)).ToList();
        }

        public List<Tuple<uint, uint>> GetHWRevision()
        {
            return Current().Revision.ToList();
        }

        public List<Tuple<uint, uint>> GetHWRevision(XL_HWTYPE hwType, int serialNumber)
        {
            XlDevice device = Find(hwType, serialNumber) ?? throw new DeviceNotFoundException("No " + hwType + " with serial number " + serialNumber + " is connected.");
            return device.Revision.ToList();
        }

        public uint GetArticleNumber() => Current().ArticleNumber;

        public int GetSerialNumber() => Current().SerialNumber;

        public ConnectionType GetConnectionInfo() => Current().ConnectionType;

        public Config ReadGpbConfiguration()
        {
            return Config.Parser.ParseFrom(ReadGpbConfigurationAsBuffer());
        }

        public byte[] ReadGpbConfigurationAsBuffer()
        {
            return (byte[])Current().Configuration.Clone();
        }

        /// <summary>
        /// Stores the bytes after checking that they are a configuration; null is the factory
        /// reset. A configuration that leaves no enabled Ethernet uplink on a device reached over
        /// Ethernet cuts that connection: the device is then gone and
        /// <see cref="ExpectedDisconnectException"/> is thrown.
        /// </summary>
        public void WriteGpbConfiguration(byte[] configuration)
        {
            XlDevice device = Current();
            if (configuration == null)
            {
                device.Configuration = new byte[0];
                return;
            }

            Config config = Config.Parser.ParseFrom(configuration);
            device.Configuration = (byte[])configuration.Clone();

            int ethernetUplink = (int)Networkinterfaces.ConfigData.Uplink.UplinkType.EthMaster;
            if (device.ConnectionType == ConnectionType.Ethernet && !config.Uplinks.Any(u => u.Type == ethernetUplink && u.Enabled))
            {
                device.IsConnected = false;
                throw new ExpectedDisconnectException("The configuration disabled the Ethernet connection to " + device.ToXlDevice() + ".");
            }
        }

        public bool SetHwTypeAndIndex(int serialNumber)
        {
            XlDevice device = mDevices.FirstOrDefault(d => d.IsConnected && d.SerialNumber == serialNumber);
            if (device == null)
            {
                return false;
            }
            HwType = device.HwType;
            DevIndex = device.HwIndex;
            return true;
        }

        public void SwitchEthernetVersion(bool v3)
        {
            Current().IsV3 = v3;
        }

        public void TwinklePort(int port)
        {
            Current().TwinkledPorts.Add(port);
        }

        public void TwinklePorts(XL_DEVICE device)
        {
            XlDevice found = Find(device.HwType, device.SerialNumber) ?? throw new DeviceNotFoundException("Device " + device + " is not connected.");
            found.TwinkledPorts.Add(-1);
        }

        private XlDevice Find(XL_HWTYPE hwType, int serialNumber)
        {
            return mDevices.FirstOrDefault(d => d.IsConnected && d.HwType == hwType && (serialNumber == -1 || d.SerialNumber == serialNumber));
        }

        private XlDevice FindCurrent()
        {
            return mDevices.FirstOrDefault(d => d.IsConnected && d.HwType == HwType && d.HwIndex == DevIndex);
        }

        private XlDevice Current()
        {
            return FindCurrent() ?? throw new DeviceNotFoundException("No " + HwType + " with index " + DevIndex + " is connected.");
        }
    }
}
