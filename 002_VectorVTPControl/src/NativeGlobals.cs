// Native records and callback roots that 002 uses from the global namespace (NativeInterop names them unqualified).
using System;
using System.Runtime.InteropServices;

/// <summary>Win32 SYSTEMTIME [16].</summary>
[StructLayout(LayoutKind.Sequential)]
public struct _SYSTEMTIME { public ushort wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds; }

/// <summary>Win32 TIME_ZONE_INFORMATION [172].</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct _TIME_ZONE_INFORMATION
{
    public int Bias;
    public fixed char StandardName[32];
    public _SYSTEMTIME StandardDate;
    public int StandardBias;
    public fixed char DaylightName[32];
    public _SYSTEMTIME DaylightDate;
    public int DaylightBias;
}

/// <summary>GUID [16].</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct _GUID { public uint Data1; public ushort Data2; public ushort Data3; public fixed byte Data4[8]; }

/// <summary>One channel row of the XL driver configuration [152].</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct s_xl_channel_drv_config_int
{
    public uint hwChannel, channelIndex, deviceIndex, remoteChannelIndex, interfaceVersion, reserved1;
    public ulong channelCapabilities, channelCapabilities2, reserved2, channelBusActiveCapabilities, connectedBusType;
    public uint busType;
    public fixed byte reserved3[28];
    public uint currentlyAvailableTimestamps;
    public fixed sbyte trxName[48];
    public uint trxType;
}

// Callback roots: each holds one GCHandle (as IntPtr) to the managed delegate a native callback object calls.
/// <summary>Root of an Action&lt;ControlEvent&gt;.</summary>
public struct ControlEventCallbackRoot { public IntPtr Handle; }
/// <summary>Root of an Action&lt;LogEvent&gt;.</summary>
public struct LogEventCallbackRoot { public IntPtr Handle; }
/// <summary>Root of an Action.</summary>
public struct ChangeCallbackRoot { public IntPtr Handle; }
/// <summary>Root of a ProgressUpdateDelegate.</summary>
public struct ProgressUpdateCallbackRoot { public IntPtr Handle; }
/// <summary>Root of a ProgressNotificationHandler.</summary>
public struct ProgressNotificationCallbackRoot { public IntPtr Handle; }
