using System;

namespace Vector.VTP.Control
{
    /// <summary>How a connection reaches the device; the numbers are those the native connection infos report.</summary>
    public enum ConnectionType { Usb = 0, IP = 1, Hostname = 2, Internet = 3 }

    /// <summary>Device hardware type.</summary>
    public enum VHardwareType { VNONE = 0, VN8800 = 1, VCOMMANDER = 2, VL5X = 3, VRACECAR = 4, VN8945 = 5, VN8970 = 6, VQ8800 = 7, VXDYNO = 8, VN89XX = 9 }

    /// <summary>XL hardware type of a driver device row or a channel assignment.</summary>
    public enum VXlHwType : uint { Undef = 0, Vector_Driver = 1, Virtual_Eth_Phy = 2, Virtual_Ctrl = 3, Application_Configuration = 4 }

    /// <summary>XL bus types (bit flags); the member names are sent to the device as bus names.</summary>
    public enum VXlBusType : uint
    {
        XlBusTypeCan = 0x1, XlBusTypeLin = 0x2, XlBusTypeFlexray = 0x4, XlBusTypeMost = 0x8, XlBusTypeJ1708 = 0x10, XlBusTypeKline = 0x40,
        XlBusTypeAfdx = 0x100, XlBusTypeEthernet = 0x800, XlBusTypeIo = 0x1000, XlBusTypeA429 = 0x2000, XlBusTypeW11P = 0x4000,
        XlBusTypeGnss = 0x8000, XlBusTypeSent = 0x10000
    }

    /// <summary>When an executable of an application starts; the numbers are those of the native VAutoStartMode.</summary>
    public enum VAutostartMode { Manual = 0, OnAppActivate = 1, Active = 2 }

    /// <summary>Partition an application is installed on.</summary>
    public enum VInstallationPartition { All = 0, User = 1, Removable = 2 }

    /// <summary>Registry root of a registry value.</summary>
    public enum VRegistryRoot { ClassesRoot = 0, CurrentUser = 1, LocalMachine = 2, Users = 3, CurrentConfig = 4 }

    /// <summary>Type of a registry value (Win32 numbers).</summary>
    public enum VRegistryValueType { String = 1, ExpandString = 2, Binary = 3, DWord = 4, MultiString = 7, QWord = 11 }

    /// <summary>Registry view a value is written to.</summary>
    public enum VRegistryView { Default = 0, Registry32 = 1, Registry64 = 2 }

    /// <summary>Event of the control connection; the numbers are those of the native VControlEvent.</summary>
    public enum ControlEvent { Unknown = 0, Connected = 1, Disconnected = 2, Rebooting = 3 }

    /// <summary>Level of a client logger.</summary>
    public enum VLogLevel { Off = 0, Error = 1, Warning = 2, Info = 3, Debug = 4, Trace = 5 }

    /// <summary>Domain a log event comes from.</summary>
    public enum DomainName { Unknown = 0, Client = 1, Device = 2, Network = 3, Service = 4 }

    /// <summary>Level of a log event.</summary>
    public enum LogLevel { Off = 0, Error = 1, Warning = 2, Info = 3, Debug = 4, Trace = 5 }

    /// <summary>Reports the progress (0 … 100) of a Start… call and its status; returns the status it accepts.</summary>
    public delegate VtpResult ProgressNotificationHandler(ushort progress, VtpResult status);

    /// <summary>Reports the progress of an installation.</summary>
    public delegate void ProgressUpdateDelegate(ushort progress);

    /// <summary>One log event of the device or the client.</summary>
    public class LogEvent
    {
        public DomainName mDomain;
        public LogLevel mLevel;
        public ulong mTimestamp;
        public string mComponent;
        public uint mTID;
        public string mFunction;
        public string mMessage;
    }

    /// <summary>The XL driver's totals: devices, channels and the row sizes of its device and channel tables.</summary>
    public struct CommonDrvStruct { public uint deviceCount, channelCount, deviceCfgSizeDll, channelCfgSizeDll; }

    /// <summary>One device row of the XL driver configuration.</summary>
    public struct DeviceDrvStruct
    {
        public uint hwType, hwIndex, articleNumber, serialNumber, channelStartIndex, channelCount;
        public string name;
        public Version driverVersion, fwVersion;
    }

    /// <summary>One channel row of the XL driver configuration.</summary>
    public struct ChannelDrvStruct
    {
        public uint hwChannel, channelIndex, deviceIndex, remoteChannelIndex, interfaceVersion;
        public ulong channelCapabilities, channelCapabilities2, channelBusActiveCapabilities, connectedBusType;
        public uint busType, currentlyAvailableTimestamps;
        public string trxName;
        public uint trxType;
    }
}
