// The native records of VtpControlApi, as part 002 reads them.
// NOTE for the native stand-in (stubs/VtpControlApi): these C# structs ARE the record layouts. Mirror them in C with
// natural alignment (64-bit: pointers 8 bytes): wchar_t here is a 16-bit UTF-16 unit (use uint16_t in C), bool is one byte,
// enums are 4-byte ints. The sizes in brackets are what the wrappers allocate and free. Decisions made here:
// - VLogEvent.message holds 512 ANSI chars; VConnectionInfo.specialInfo is 260 bytes; VBroadcastDevice names hold 256 UTF-16 chars;
//   __AppExecInformation's native path holds 260 UTF-16 chars; VAppProcessInformation2 ends in 32 reserved bytes.
// - The cursors of 002's list enumerators and the callback objects live on the managed side (see src/NativeHolders.cs).
using System.Runtime.InteropServices;

namespace VtpControl
{
    /// <summary>Native autostart mode; its numbers are those of Vector.VTP.Control.VAutostartMode.</summary>
    public enum VAutoStartMode { Manual = 0, OnAppActivate = 1, Active = 2 }

    /// <summary>Native control event; its numbers are those of Vector.VTP.Control.ControlEvent.</summary>
    public enum VControlEvent { Unknown = 0, Connected = 1, Disconnected = 2, Rebooting = 3 }

    /// <summary>XL bus type bits, as Vector.VTP.Control.VXlBusType numbers them.</summary>
    public enum XLbusType : uint { }

    /// <summary>XL hardware type, as Vector.VTP.Control.VXlHwType numbers it.</summary>
    public enum XL_HWTYPE : uint { }

    /// <summary>[257]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VImageInformation { public fixed sbyte ImageType[64]; public fixed sbyte ImageSubType[128]; public fixed sbyte ImageVersion[64]; public bool IsVectorImage; }

    /// <summary>[129]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VOsInformation { public fixed sbyte OsVersion[64]; public fixed sbyte OsType[64]; public bool RemoteDesktopEnabled; }

    /// <summary>[276] (old adapter API)</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VIpv4Adapter { public fixed sbyte Description[256]; public uint Ipv4Address; public uint Ipv4Netmask; public uint Ipv4Gateway; public bool DhcpEnabled; public uint Reserved; }

    /// <summary>[516]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VFileItem { public fixed char Path[256]; public uint Size; }

    /// <summary>[514]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VPathItem { public fixed char Path[256]; public bool WriteFilterExclusion; }

    /// <summary>[908]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VRegistryValue { public int Root; public fixed char Key[255]; public fixed char Name[128]; public fixed sbyte Value[130]; public int Type; public int View; }

    /// <summary>[512]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VAppPluginInformation { public fixed char Path[255]; public bool Exists; }

    /// <summary>[32]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VDiskSpaceInfo { public long SystemPartitionTotal; public long SystemPartitionFree; public long DataPartitionTotal; public long DataPartitionFree; }

    /// <summary>[3]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VHormState { public bool HormSupported; public bool HormEnabled; public bool ResumedFromHorm; }

    /// <summary>[520]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VAppExecutableStartConfiguration { public VAutoStartMode AutoStartMode; public fixed char CmdLineArgs[256]; public uint RestartOn; }

    /// <summary>[1540]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VAppExecutableInformation { public fixed char Alias[255]; public fixed char ExecPath[255]; public VAppExecutableStartConfiguration StartOptions; }

    /// <summary>[1584]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VAppProcessInformation2 { public bool IsRunning; public int ExitCode; public VAppExecutableInformation Executable; public int ProcessId; public fixed byte Reserved[32]; }

    /// <summary>[16]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VIpv4Config { public uint Ipv4Address; public uint Ipv4Netmask; public uint Ipv4Gateway; public bool DhcpEnabled; }

    /// <summary>[16] major, minor, build, patch.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VVersionInfo { public int Major; public int Minor; public int Build; public int Patch; }

    /// <summary>[8]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VFileLoggerConfig { public int Level; public uint Components; }

    /// <summary>[8]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VDebuggerLoggerConfig { public int Level; public uint Components; }

    /// <summary>Space of the per-type part of a VConnectionInfo: __USB, __IP or __Hostname.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VConnectionSpecialInfo { public fixed uint Data[65]; }

    /// <summary>[268] connectionType 0 USB, 1 IP, 2 host name.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VConnectionInfo { public int connectionType; public bool isVtpCs; public VConnectionSpecialInfo specialInfo; }

    /// <summary>[528]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VAppExecAutostartConfiguration { public VAutoStartMode autoStartMode; public bool exclusive; public fixed char programOptions[256]; public uint restartOn; }

    /// <summary>[536]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VAppExecInformation { public fixed char path[260]; public int FileVersionMajor; public int FileVersionMinor; public int FileVersionBuild; public int FileVersionPatch; }

    /// <summary>[1032]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VBroadcastDevice { public uint IpV4Address; public uint IpV4Mask; public fixed char Hostname[256]; public fixed char Description[256]; }

    /// <summary>[84]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VAppChannelAssignment { public fixed sbyte AppName[64]; public uint AppChannelIdx; public XLbusType BusType; public XL_HWTYPE HwType; public uint HwIndex; public uint HwChannel; }

    /// <summary>[728]</summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct VLogEvent { public int domain; public int level; public ulong timestamp; public fixed sbyte component[64]; public uint tid; public fixed sbyte function[128]; public fixed sbyte message[512]; }
}
