/*
 * Stand-in for the maker's native VtpControlApi library (a device that cannot be had here).
 * It simulates one device in memory. This header is the one place where the binary boundary
 * of part 002 is written down: the exports as NativeInterop.cs declares them, the records with
 * the layouts 002 reads, and each interface as a C++-style object (vtable pointer first;
 * slot 0 AddRef, slot 1 Release, then the methods in the order below). 002's VtpControl
 * declarations mirror this slot order.
 *
 * Conventions: cdecl everywhere; every method returns an HRESULT (int32_t) unless noted.
 * Wide strings are UTF-16 (uint16_t), NUL-terminated. A string that comes out is written into a
 * caller buffer: (uint16_t *buffer, uint32_t *length); on entry *length is the capacity in
 * characters, on return the characters needed including the NUL; a NULL or too small buffer
 * gives VTP_E_INSUFFICIENT_BUFFER with *length set. A bool that goes in is an int32_t (0/1);
 * a bool that comes out is a uint8_t (C# bool*). Enums travel as int32_t/uint32_t.
 * Objects returned through T** carry one reference for the caller (Release it).
 */
#ifndef VTP_CONTROL_API_H
#define VTP_CONTROL_API_H

#include <stdint.h>

#if defined(_WIN32)
#define VTP_EXPORT __declspec(dllexport)
#define VTP_CALL __cdecl
#else
#define VTP_EXPORT __attribute__((visibility("default")))
#define VTP_CALL
#endif

typedef int32_t HRESULT_T;

#define VTP_S_OK                  ((HRESULT_T)0)
#define VTP_S_FALSE               ((HRESULT_T)1)          /* e.g. an application without a version */
#define VTP_E_NOTIMPL             ((HRESULT_T)0x80004001)
#define VTP_E_POINTER             ((HRESULT_T)0x80004003)
#define VTP_E_FAIL                ((HRESULT_T)0x80004005)
#define VTP_E_OUTOFMEMORY         ((HRESULT_T)0x8007000E)
#define VTP_E_INVALIDARG          ((HRESULT_T)0x80070057)
#define VTP_E_INSUFFICIENT_BUFFER ((HRESULT_T)0x8007007A) /* HRESULT_FROM_WIN32(122) */
#define VTP_E_NOT_FOUND           ((HRESULT_T)0x80070490) /* HRESULT_FROM_WIN32(1168): unknown id */
#define VTP_E_HOST_UNREACHABLE    ((HRESULT_T)0x800704D0) /* HRESULT_FROM_WIN32(1232): not this machine */
#define VTP_E_NOT_CONNECTED       ((HRESULT_T)0x800708CA) /* HRESULT_FROM_WIN32(2250) */
#define VTP_E_BUSY                ((HRESULT_T)0x800700AA) /* HRESULT_FROM_WIN32(170) */

/* ---------------------------------------------------------------- enums (numbers are the ABI) */
enum VConnectionType { VConnectionType_Usb = 0, VConnectionType_IP = 1, VConnectionType_Hostname = 2, VConnectionType_Internet = 3 };
enum VHardwareType { VHW_VNONE = 0, VHW_VN8800 = 1, VHW_VCOMMANDER = 2, VHW_VL5X = 3, VHW_VRACECAR = 4, VHW_VN8945 = 5,
                     VHW_VN8970 = 6, VHW_VQ8800 = 7, VHW_VXDYNO = 8, VHW_VN89XX = 9 };
enum VXlHwType { VXlHw_Undef = 0, VXlHw_Vector_Driver = 1, VXlHw_Virtual_Eth_Phy = 2, VXlHw_Virtual_Ctrl = 3,
                 VXlHw_Application_Configuration = 4, VXlHw_VtpDevice = 5 /* the simulated device's own XL type */ };
enum VXlBusType { VXlBus_Can = 0x1, VXlBus_Lin = 0x2, VXlBus_Flexray = 0x4, VXlBus_Most = 0x8, VXlBus_J1708 = 0x10,
                  VXlBus_Kline = 0x40, VXlBus_Afdx = 0x100, VXlBus_Ethernet = 0x800, VXlBus_Io = 0x1000,
                  VXlBus_A429 = 0x2000, VXlBus_W11P = 0x4000, VXlBus_Gnss = 0x8000, VXlBus_Sent = 0x10000 };
/* bus names in SetMaxNumberApplicationChannel: the managed member names, e.g. "XlBusTypeCan" ("Can" also works) */
enum VAutoStartMode { VAutoStart_Manual = 0, VAutoStart_OnAppActivate = 1, VAutoStart_Active = 2 /* at device start */ };
enum VInstallationPartition { VPartition_All = 0, VPartition_User = 1, VPartition_Removable = 2 };
enum VMtuSize { VMtu_Unknown = 0, VMtu_1500 = 1500, VMtu_4074 = 4074, VMtu_9000 = 9000 };
enum VNetworkConnectionState { VNetState_Unknown = 0, VNetState_Disconnected = 1, VNetState_Connected = 2 };
enum VNetworkInterfaceType { VNetIf_Unknown = 0, VNetIf_Ethernet = 6, VNetIf_Wlan = 71 };
enum VInterruptModerationState { VIntMod_Unknown = 0, VIntMod_Disabled = 1, VIntMod_Enabled = 2 };

/* ---------------------------------------------------------------- records (natural alignment; no pointers) */
typedef struct VVersionInfo { int32_t Major, Minor, Build, Patch; } VVersionInfo;                      /* 16 */
typedef struct SYSTEMTIME_T { uint16_t Year, Month, DayOfWeek, Day, Hour, Minute, Second, Milliseconds; } SYSTEMTIME_T; /* 16 */
typedef struct TIME_ZONE_INFORMATION_T {                                                                  /* 172 */
    int32_t Bias; uint16_t StandardName[32]; SYSTEMTIME_T StandardDate; int32_t StandardBias;
    uint16_t DaylightName[32]; SYSTEMTIME_T DaylightDate; int32_t DaylightBias;
} TIME_ZONE_INFORMATION_T;
typedef struct VImageInformation { char ImageType[64]; char ImageSubType[128]; char ImageVersion[64]; uint8_t IsVectorImage; } VImageInformation; /* 257 */
typedef struct VOsInformation { char OsVersion[64]; char OsType[64]; uint8_t RemoteDesktopEnabled; } VOsInformation; /* 129 */
typedef struct VIpv4Adapter { char Description[256]; uint32_t Ipv4Address, Netmask, Gateway; uint8_t DhcpEnabled; uint8_t reserved[7]; } VIpv4Adapter; /* 276 */
typedef struct VFileItem { uint16_t Path[256]; uint32_t Size; } VFileItem;                               /* 516 */
typedef struct VPathItem { uint16_t Path[256]; uint8_t WriteFilterExclusion; } VPathItem;                /* 514 */
typedef struct VRegistryValue {                                                                           /* 908 */
    int32_t Root; uint16_t Key[255]; uint16_t Name[128]; char Value[130]; int32_t Type; int32_t View;
} VRegistryValue;
typedef struct VAppPluginInformation { uint16_t Path[255]; uint8_t Exists; } VAppPluginInformation;      /* 512 */
typedef struct VDiskSpaceInfo { int64_t SystemPartitionTotal, SystemPartitionFree, DataPartitionTotal, DataPartitionFree; } VDiskSpaceInfo; /* 32 */
typedef struct VHormState { uint8_t HormSupported, HormEnabled, ResumedFromHorm; } VHormState;           /* 3 */
typedef struct VAppExecutableStartConfiguration { int32_t AutoStartMode; uint16_t CmdLineArgs[256]; uint32_t RestartOn; } VAppExecutableStartConfiguration; /* 520 */
typedef struct VAppExecutableInformation { uint16_t Alias[255]; uint16_t ExecPath[255]; VAppExecutableStartConfiguration StartOptions; } VAppExecutableInformation; /* 1540 */
typedef struct VAppProcessInformation2 {                                                                  /* 1584 */
    uint8_t IsRunning; int32_t ExitCode; VAppExecutableInformation Executable; int32_t ProcessId; uint8_t reserved[32];
} VAppProcessInformation2;
typedef struct VIpv4Config { uint32_t Ipv4Address, Ipv4Netmask, Ipv4Gateway; uint8_t DhcpEnabled; } VIpv4Config; /* 16; addresses: network-order bytes */
typedef struct VFileLoggerConfig { int32_t Level; uint32_t Components; } VFileLoggerConfig;               /* 8 */
typedef struct VDebuggerLoggerConfig { int32_t Level; uint32_t Components; } VDebuggerLoggerConfig;       /* 8 */
typedef struct VAppChannelAssignment {                                                                    /* 84 */
    char AppName[64]; uint32_t AppChannelIdx; uint32_t BusType; int32_t HwType; uint32_t HwIndex, HwChannel;
} VAppChannelAssignment;
/* driver configuration rows (GetXl*DriverConfig) */
typedef struct VXlCommonDrvConfig { uint32_t deviceCount, channelCount, deviceCfgSizeDll, channelCfgSizeDll; } VXlCommonDrvConfig; /* 16 */
typedef struct VXlDeviceDrvConfig {                                                                       /* 104 */
    uint32_t hwType, hwIndex, articleNumber, serialNumber, channelStartIndex, channelCount;
    char name[48]; VVersionInfo driverVersion, fwVersion;  /* all-zero version = none */
} VXlDeviceDrvConfig;
typedef struct s_xl_channel_drv_config_int {                                                               /* 152 */
    uint32_t hwChannel, channelIndex, deviceIndex, remoteChannelIndex, interfaceVersion, reserved1;
    uint64_t channelCapabilities, channelCapabilities2, reserved2, channelBusActiveCapabilities, connectedBusType;
    uint32_t busType; uint8_t reserved3[28]; uint32_t currentlyAvailableTimestamps; char trxName[48]; uint32_t trxType;
} s_xl_channel_drv_config_int;

/* ---------------------------------------------------------------- interfaces */
#define VTP_IOBJECT(T) uint16_t (VTP_CALL *AddRef)(T *self); uint16_t (VTP_CALL *Release)(T *self);
#define VTP_INTERFACE(T) typedef struct T##Vtbl T##Vtbl; typedef struct T { const T##Vtbl *vtbl; } T;

VTP_INTERFACE(IObject)
VTP_INTERFACE(IProgressNotificationHandler)
VTP_INTERFACE(IConnectionInfo)
VTP_INTERFACE(IUsbConnectionInfo)
VTP_INTERFACE(INetworkConnectionInfo)
VTP_INTERFACE(IInternetConnectionInfo)
VTP_INTERFACE(IControlServiceConnection)
VTP_INTERFACE(IControlServiceClient)
VTP_INTERFACE(IVtpApplication)
VTP_INTERFACE(IVtpApplicationList)
VTP_INTERFACE(IVAppExecutableInformationList)
VTP_INTERFACE(IProcessInformationList)
VTP_INTERFACE(IRegistryValueList)
VTP_INTERFACE(IAppChannelAssignmentList)
VTP_INTERFACE(INetworkAdapterList)
VTP_INTERFACE(INetworkAdapter)
VTP_INTERFACE(IAdvancedNetworkParameters)
VTP_INTERFACE(IVectorDriverConfiguration)
VTP_INTERFACE(IVtpApplicationSetupInfo)
/* declared by 002 but not served by this stand-in (only AddRef/Release) */
VTP_INTERFACE(IFileList)
VTP_INTERFACE(IPathList)
VTP_INTERFACE(IIpV4AdapterList)
VTP_INTERFACE(IPrivateClient)
VTP_INTERFACE(IVtpLogService)
VTP_INTERFACE(IDiscoveryService)
VTP_INTERFACE(IDiscoveryResult)
VTP_INTERFACE(IDiscoveryResults)
VTP_INTERFACE(IDiscoveryResults2)
VTP_INTERFACE(IBroadcastDiscoveryResults)

struct IObjectVtbl { VTP_IOBJECT(IObject) };

/* Implemented by the MANAGED side (002 builds the block); the library calls it from a worker thread.
   It AddRefs the handler when a Start... call accepts it and Releases it after the last call.
   Calls: OnProgress(0..99, S_OK) ..., then OnProgress(100, S_OK); or once OnProgress(p, failure) and no more. */
struct IProgressNotificationHandlerVtbl {
    VTP_IOBJECT(IProgressNotificationHandler)
    /* 2 */ HRESULT_T (VTP_CALL *OnProgress)(IProgressNotificationHandler *self, uint16_t progress, HRESULT_T status);
};

#define VTP_ICONNECTIONINFO(T) VTP_IOBJECT(T) \
    /* 2 */ HRESULT_T (VTP_CALL *GetConnectionType)(T *self, int32_t *type);
struct IConnectionInfoVtbl { VTP_ICONNECTIONINFO(IConnectionInfo) };
struct IUsbConnectionInfoVtbl {
    VTP_ICONNECTIONINFO(IUsbConnectionInfo)
    /* 3 */ HRESULT_T (VTP_CALL *SetHwType)(IUsbConnectionInfo *self, uint32_t hwType);
    /* 4 */ HRESULT_T (VTP_CALL *GetHwType)(IUsbConnectionInfo *self, uint32_t *hwType);
    /* 5 */ HRESULT_T (VTP_CALL *SetHwIndex)(IUsbConnectionInfo *self, uint32_t hwIndex);
    /* 6 */ HRESULT_T (VTP_CALL *GetHwIndex)(IUsbConnectionInfo *self, uint32_t *hwIndex);
};
struct INetworkConnectionInfoVtbl {
    VTP_ICONNECTIONINFO(INetworkConnectionInfo)
    /* 3 */ HRESULT_T (VTP_CALL *SetIpV4Address)(INetworkConnectionInfo *self, uint32_t address);   /* network-order bytes */
    /* 4 */ HRESULT_T (VTP_CALL *GetIpV4Address)(INetworkConnectionInfo *self, uint32_t *address);
    /* 5 */ HRESULT_T (VTP_CALL *SetPort)(INetworkConnectionInfo *self, uint16_t port);
    /* 6 */ HRESULT_T (VTP_CALL *GetPort)(INetworkConnectionInfo *self, uint16_t *port);
    /* 7 */ HRESULT_T (VTP_CALL *SetHostname)(INetworkConnectionInfo *self, const uint16_t *hostname);
    /* 8 */ HRESULT_T (VTP_CALL *GetHostname)(INetworkConnectionInfo *self, uint16_t *buffer, uint32_t *length);
};
struct IInternetConnectionInfoVtbl {
    VTP_ICONNECTIONINFO(IInternetConnectionInfo)
    /* 3 */ HRESULT_T (VTP_CALL *SetRemoteCoreFullConfig)(IInternetConnectionInfo *self, const uint16_t *serializedConfig);
    /* 4 */ HRESULT_T (VTP_CALL *GetRemoteCoreFullConfig)(IInternetConnectionInfo *self, uint16_t *buffer, uint32_t *length);
};

struct IControlServiceConnectionVtbl {
    VTP_IOBJECT(IControlServiceConnection)
    /* 2 */ HRESULT_T (VTP_CALL *IsConnected)(IControlServiceConnection *self, uint8_t *connected);
    /* 3 */ HRESULT_T (VTP_CALL *GetConnectionInfo)(IControlServiceConnection *self, IConnectionInfo **info);
};

struct IControlServiceClientVtbl {
    VTP_IOBJECT(IControlServiceClient)
    /*  2 */ HRESULT_T (VTP_CALL *GetHostName)(IControlServiceClient *self, uint16_t *buffer, uint32_t *length);
    /*  3 */ HRESULT_T (VTP_CALL *GetDeviceDescription)(IControlServiceClient *self, uint16_t *buffer, uint32_t *length);
    /*  4 */ HRESULT_T (VTP_CALL *SetDeviceDescription)(IControlServiceClient *self, const uint16_t *description);
    /*  5 */ HRESULT_T (VTP_CALL *GetVtpVersionInformation)(IControlServiceClient *self, VVersionInfo *library, VVersionInfo *driver);
    /*  6 */ HRESULT_T (VTP_CALL *GetDiskSpaceInformation)(IControlServiceClient *self, VDiskSpaceInfo *info);
    /*  7 */ HRESULT_T (VTP_CALL *GetDateAndTimeInformation)(IControlServiceClient *self, SYSTEMTIME_T *utc, TIME_ZONE_INFORMATION_T *zone);
    /*  8 */ HRESULT_T (VTP_CALL *SetDateAndTimeInformation)(IControlServiceClient *self, const SYSTEMTIME_T *utc, const TIME_ZONE_INFORMATION_T *zone);
    /*  9 */ HRESULT_T (VTP_CALL *GetImageInformation)(IControlServiceClient *self, VImageInformation *info);
    /* 10 */ HRESULT_T (VTP_CALL *GetOperatingSystemInformation)(IControlServiceClient *self, VOsInformation *info);
    /* 11 */ HRESULT_T (VTP_CALL *GetHardwareInformation)(IControlServiceClient *self, uint32_t *serialNumber, uint32_t *articleNumber, int32_t *hardwareType);
    /* 12 */ HRESULT_T (VTP_CALL *GetExtendedRealTimeInformation)(IControlServiceClient *self, uint8_t *supported, uint8_t *enabled);
    /* 13 */ HRESULT_T (VTP_CALL *EnableExtendedRealTime)(IControlServiceClient *self);
    /* 14 */ HRESULT_T (VTP_CALL *DisableExtendedRealTime)(IControlServiceClient *self);
    /* 15 */ HRESULT_T (VTP_CALL *GetPowerDownInformation)(IControlServiceClient *self, uint8_t *supported, uint32_t *delay);
    /* 16 */ HRESULT_T (VTP_CALL *SetPowerDownTimeout)(IControlServiceClient *self, uint32_t delay);
    /* 17 */ HRESULT_T (VTP_CALL *GetHormState)(IControlServiceClient *self, VHormState *state);
    /* 18 */ HRESULT_T (VTP_CALL *EnableHorm)(IControlServiceClient *self);
    /* 19 */ HRESULT_T (VTP_CALL *DisableHorm)(IControlServiceClient *self);
    /* 20 */ HRESULT_T (VTP_CALL *RebootDevice)(IControlServiceClient *self);
    /* 21 */ HRESULT_T (VTP_CALL *GetLogFiles)(IControlServiceClient *self, const uint16_t *targetFile);
    /* 22: *list is NULL on return; the worker fills it before progress 100, so the slot must stay valid until then */
    /* 22 */ HRESULT_T (VTP_CALL *StartGetNetworkAdapterConfiguration)(IControlServiceClient *self, IProgressNotificationHandler *handler, INetworkAdapterList **list);
    /* 23 */ HRESULT_T (VTP_CALL *StartSetNetworkAdapterConfiguration)(IControlServiceClient *self, INetworkAdapter *adapter, IProgressNotificationHandler *handler);
    /* 24 */ HRESULT_T (VTP_CALL *GetAdapterDnsServer)(IControlServiceClient *self, INetworkAdapter *adapter, uint32_t *dnsServer);
    /* 25 */ HRESULT_T (VTP_CALL *SetAdapterDnsServer)(IControlServiceClient *self, INetworkAdapter *adapter, uint32_t dnsServer);
    /* 26 */ HRESULT_T (VTP_CALL *GetListOfInstalledApplications)(IControlServiceClient *self, IVtpApplicationList **list);
    /* 27 */ HRESULT_T (VTP_CALL *GetApplicationById)(IControlServiceClient *self, const uint16_t *applicationId, IVtpApplication **application);
    /* 28 */ HRESULT_T (VTP_CALL *StartInstallApplication)(IControlServiceClient *self, IVtpApplicationSetupInfo *setup, IProgressNotificationHandler *handler);
    /* 29 */ HRESULT_T (VTP_CALL *GetVectorDriverConfiguration)(IControlServiceClient *self, IVectorDriverConfiguration **config);
    /* 30 */ HRESULT_T (VTP_CALL *GetAppChannelAssignments)(IControlServiceClient *self, IAppChannelAssignmentList **list);
    /* 31 */ HRESULT_T (VTP_CALL *SetAppChannelAssignment)(IControlServiceClient *self, const VAppChannelAssignment *assignment);
    /* 32 */ HRESULT_T (VTP_CALL *SetMaxNumberApplicationChannel)(IControlServiceClient *self, const uint16_t *appName, const uint16_t *busName, uint32_t maxChannels);
    /* 33 */ HRESULT_T (VTP_CALL *ImportAppChannelAssignments)(IControlServiceClient *self, const uint16_t *text);
    /* 34 */ HRESULT_T (VTP_CALL *ExportAppChannelAssignments)(IControlServiceClient *self, uint16_t *buffer, uint32_t *length);
    /* 35 */ HRESULT_T (VTP_CALL *DownloadV3HWConfigTools)(IControlServiceClient *self, const uint16_t *targetFolder);
    /* 36 */ HRESULT_T (VTP_CALL *GetDriverSyncState)(IControlServiceClient *self, uint8_t *enabled);
    /* 37 */ HRESULT_T (VTP_CALL *SetDriverSyncState)(IControlServiceClient *self, int32_t enabled);
};

/* A handle on one installed application (looked up by id on each call; VTP_E_NOT_FOUND once uninstalled). */
struct IVtpApplicationVtbl {
    VTP_IOBJECT(IVtpApplication)
    /*  2 */ HRESULT_T (VTP_CALL *GetApplicationId)(IVtpApplication *self, uint16_t *buffer, uint32_t *length);
    /*  3 */ HRESULT_T (VTP_CALL *GetDisplayName)(IVtpApplication *self, uint16_t *buffer, uint32_t *length);
    /*  4 */ HRESULT_T (VTP_CALL *GetApplicationVersion)(IVtpApplication *self, VVersionInfo *version);   /* VTP_S_FALSE: none */
    /*  5 */ HRESULT_T (VTP_CALL *IsHidden)(IVtpApplication *self, uint8_t *hidden);
    /*  6 */ HRESULT_T (VTP_CALL *IsActive)(IVtpApplication *self, uint8_t *active);
    /*  7 */ HRESULT_T (VTP_CALL *IsExclusive)(IVtpApplication *self, uint8_t *exclusive);
    /*  8 */ HRESULT_T (VTP_CALL *GetAppInstallPartition)(IVtpApplication *self, int32_t *partition);
    /*  9 */ HRESULT_T (VTP_CALL *GetPluginInformation)(IVtpApplication *self, VAppPluginInformation *info);
    /* 10 */ HRESULT_T (VTP_CALL *GetRegistryValueList)(IVtpApplication *self, IRegistryValueList **list);
    /* 11 */ HRESULT_T (VTP_CALL *GetRemoteProcessInformationList)(IVtpApplication *self, IProcessInformationList **list);
    /* 12 */ HRESULT_T (VTP_CALL *GetListOfAvailableExecutables)(IVtpApplication *self, IVAppExecutableInformationList **list);
    /* 13 */ HRESULT_T (VTP_CALL *Activate)(IVtpApplication *self);
    /* 14 */ HRESULT_T (VTP_CALL *Deactivate)(IVtpApplication *self);
    /* 15 */ HRESULT_T (VTP_CALL *Start)(IVtpApplication *self, const uint16_t *alias, const uint16_t *args, VAppProcessInformation2 *process);
    /* 16 */ HRESULT_T (VTP_CALL *StopAll)(IVtpApplication *self);
    /* 17 */ HRESULT_T (VTP_CALL *StopAllAndStart)(IVtpApplication *self, const uint16_t *alias, const uint16_t *args, VAppProcessInformation2 *process);
    /* 18 */ HRESULT_T (VTP_CALL *GetStartOptions)(IVtpApplication *self, const uint16_t *alias, VAppExecutableStartConfiguration *config);
    /* 19 */ HRESULT_T (VTP_CALL *ChangeRemoteStartBehavior)(IVtpApplication *self, const uint16_t *alias, const VAppExecutableStartConfiguration *config);
    /* 20 */ HRESULT_T (VTP_CALL *StartRemoteUninstall)(IVtpApplication *self, IProgressNotificationHandler *handler);
};

/* Lists are snapshots taken when they are created: GetCount, then GetItem(index) copies a record
   or hands out an object (with a reference). Index out of range: VTP_E_INVALIDARG. */
#define VTP_LIST(L, T) struct L##Vtbl { VTP_IOBJECT(L) \
    /* 2 */ HRESULT_T (VTP_CALL *GetCount)(L *self, uint32_t *count); \
    /* 3 */ HRESULT_T (VTP_CALL *GetItem)(L *self, uint32_t index, T item); };
VTP_LIST(IVtpApplicationList, IVtpApplication **)
VTP_LIST(IVAppExecutableInformationList, VAppExecutableInformation *)
VTP_LIST(IProcessInformationList, VAppProcessInformation2 *)
VTP_LIST(IRegistryValueList, VRegistryValue *)
VTP_LIST(IAppChannelAssignmentList, VAppChannelAssignment *)
VTP_LIST(INetworkAdapterList, INetworkAdapter **)
VTP_LIST(IFileList, VFileItem *)
VTP_LIST(IPathList, VPathItem *)
VTP_LIST(IIpV4AdapterList, VIpv4Adapter *)

/* An adapter from StartGetNetworkAdapterConfiguration is a copy: Set... changes the copy, and
   StartSetNetworkAdapterConfiguration writes it (IP config, MTU, interrupt moderation) to the device. */
struct INetworkAdapterVtbl {
    VTP_IOBJECT(INetworkAdapter)
    /* 2 */ HRESULT_T (VTP_CALL *GetDescription)(INetworkAdapter *self, uint16_t *buffer, uint32_t *length);
    /* 3 */ HRESULT_T (VTP_CALL *GetInterfaceType)(INetworkAdapter *self, int32_t *type);
    /* 4 */ HRESULT_T (VTP_CALL *GetIpv4Config)(INetworkAdapter *self, VIpv4Config *config);
    /* 5 */ HRESULT_T (VTP_CALL *SetIpv4Config)(INetworkAdapter *self, const VIpv4Config *config);
    /* 6 */ HRESULT_T (VTP_CALL *GetAdvancedNetworkParameters)(INetworkAdapter *self, IAdvancedNetworkParameters **parameters);
    /* 7 */ HRESULT_T (VTP_CALL *GetConnectionState)(INetworkAdapter *self, int32_t *state);
};
struct IAdvancedNetworkParametersVtbl {
    VTP_IOBJECT(IAdvancedNetworkParameters)
    /* 2 */ HRESULT_T (VTP_CALL *EnableInterruptModeration)(IAdvancedNetworkParameters *self);
    /* 3 */ HRESULT_T (VTP_CALL *DisableInterruptModeration)(IAdvancedNetworkParameters *self);
    /* 4 */ HRESULT_T (VTP_CALL *SetMaximumTransmissionUnitSize)(IAdvancedNetworkParameters *self, int32_t *mtu); /* in: wanted, out: set */
    /* 5 */ HRESULT_T (VTP_CALL *GetMaximumTransmissionUnitSize)(IAdvancedNetworkParameters *self, int32_t *mtu);
    /* 6 */ HRESULT_T (VTP_CALL *GetInterruptModerationState)(IAdvancedNetworkParameters *self, int32_t *state);
    /* 7 */ HRESULT_T (VTP_CALL *GetMacAddress)(IAdvancedNetworkParameters *self, uint64_t *mac);
};

/* Rows are copied into caller arrays: *count is the array length in rows and *cfgSize the row size the
   caller expects (must equal the library's); on return both hold the library's values. A NULL array or
   too few rows gives VTP_E_INSUFFICIENT_BUFFER with the needed count. */
struct IVectorDriverConfigurationVtbl {
    VTP_IOBJECT(IVectorDriverConfiguration)
    /* 2 */ HRESULT_T (VTP_CALL *GetXlCommonDriverConfig)(IVectorDriverConfiguration *self, VXlCommonDrvConfig *config);
    /* 3 */ HRESULT_T (VTP_CALL *GetXlDeviceDriverConfig)(IVectorDriverConfiguration *self, VXlDeviceDrvConfig *rows, int32_t *cfgSize, int32_t *count);
    /* 4 */ HRESULT_T (VTP_CALL *GetXlChannelDriverConfig)(IVectorDriverConfiguration *self, s_xl_channel_drv_config_int *rows, int32_t *cfgSize, int32_t *count);
    /* 5 */ HRESULT_T (VTP_CALL *GetAppChannelAssignments)(IVectorDriverConfiguration *self, uint32_t channelIndex, IAppChannelAssignmentList **list);
};

struct IVtpApplicationSetupInfoVtbl {
    VTP_IOBJECT(IVtpApplicationSetupInfo)
    /*  2 */ HRESULT_T (VTP_CALL *SetApplicationId)(IVtpApplicationSetupInfo *self, const uint16_t *id);
    /*  3 */ HRESULT_T (VTP_CALL *SetDisplayName)(IVtpApplicationSetupInfo *self, const uint16_t *name);
    /*  4 */ HRESULT_T (VTP_CALL *SetAppInstallPartition)(IVtpApplicationSetupInfo *self, int32_t partition);
    /*  5 */ HRESULT_T (VTP_CALL *SetInstallationFolder)(IVtpApplicationSetupInfo *self, const uint16_t *folder);
    /*  6 */ HRESULT_T (VTP_CALL *SetApplicationVersion)(IVtpApplicationSetupInfo *self, const VVersionInfo *version);
    /*  7 */ HRESULT_T (VTP_CALL *AddExecutable)(IVtpApplicationSetupInfo *self, const VAppExecutableInformation *executable);
    /*  8 */ HRESULT_T (VTP_CALL *SetPluginSubfolder)(IVtpApplicationSetupInfo *self, const uint16_t *subfolder);
    /*  9 */ HRESULT_T (VTP_CALL *AddRegistryEntry)(IVtpApplicationSetupInfo *self, const VRegistryValue *value);
    /* 10 */ HRESULT_T (VTP_CALL *EnableExclusiveModeForSetup)(IVtpApplicationSetupInfo *self);
    /* 11 */ HRESULT_T (VTP_CALL *AddAdditionalFolder)(IVtpApplicationSetupInfo *self, const uint16_t *path, int32_t writeFilterExclusion);
    /* 12 */ HRESULT_T (VTP_CALL *SetPostInstallExe)(IVtpApplicationSetupInfo *self, const uint16_t *path);
    /* 13 */ HRESULT_T (VTP_CALL *AddSourceFile)(IVtpApplicationSetupInfo *self, const uint16_t *sourcePath, const uint16_t *relativeTarget);
};

#define VTP_OPAQUE_VTBL(T) struct T##Vtbl { VTP_IOBJECT(T) };
VTP_OPAQUE_VTBL(IPrivateClient) VTP_OPAQUE_VTBL(IVtpLogService) VTP_OPAQUE_VTBL(IDiscoveryService)
VTP_OPAQUE_VTBL(IDiscoveryResult) VTP_OPAQUE_VTBL(IDiscoveryResults) VTP_OPAQUE_VTBL(IDiscoveryResults2)
VTP_OPAQUE_VTBL(IBroadcastDiscoveryResults)

/* ---------------------------------------------------------------- exports (as NativeInterop.cs declares them) */
#ifdef __cplusplus
extern "C" {
#endif
VTP_EXPORT HRESULT_T VTP_CALL CreateInternetConnectionInfo(IInternetConnectionInfo **connectionInfo);
VTP_EXPORT HRESULT_T VTP_CALL CreateHostnameConnectionInfo(INetworkConnectionInfo **connectionInfo);
VTP_EXPORT HRESULT_T VTP_CALL CreateIPConnectionInfo(INetworkConnectionInfo **connectionInfo);
VTP_EXPORT HRESULT_T VTP_CALL CreateUsbConnectionInfo(IUsbConnectionInfo **connectionInfo);
VTP_EXPORT HRESULT_T VTP_CALL CreateVtpApplicationSetupInfo(IVtpApplicationSetupInfo **setupInfo);
/* *name points to static storage of the library (do not free) */
VTP_EXPORT HRESULT_T VTP_CALL GetXlHardwareName(int32_t hardwareType, int32_t xlHardwareType, char **name);
VTP_EXPORT HRESULT_T VTP_CALL GetClientUpdateToolPath(uint16_t *path, char *version);          /* E_NOTIMPL */
VTP_EXPORT HRESULT_T VTP_CALL IsRemoteCoreSupported(uint8_t *supported);                       /* E_NOTIMPL */
VTP_EXPORT HRESULT_T VTP_CALL CreateControlServiceConnection(IConnectionInfo *connectionInfo, IControlServiceConnection **connection);
VTP_EXPORT HRESULT_T VTP_CALL CreateLogService(IControlServiceConnection *connection, IVtpLogService **logService); /* E_NOTIMPL */
VTP_EXPORT HRESULT_T VTP_CALL SetDebuggerLoggerConfigurationClient(VDebuggerLoggerConfig *config);
VTP_EXPORT HRESULT_T VTP_CALL GetDebuggerLoggerConfigurationClient(VDebuggerLoggerConfig *config);
VTP_EXPORT HRESULT_T VTP_CALL SetFileLoggerConfigurationClient(VFileLoggerConfig *config);
VTP_EXPORT HRESULT_T VTP_CALL GetFileLoggerConfigurationClient(VFileLoggerConfig *config);
VTP_EXPORT HRESULT_T VTP_CALL CreatePrivateClientInterface(IControlServiceConnection *connection, IPrivateClient **client); /* E_NOTIMPL */
VTP_EXPORT HRESULT_T VTP_CALL CreateControlServiceClient(IControlServiceConnection *connection, IControlServiceClient **client);
VTP_EXPORT HRESULT_T VTP_CALL CreateBroadcastDiscoveryResults(IBroadcastDiscoveryResults **results); /* E_NOTIMPL */
VTP_EXPORT HRESULT_T VTP_CALL CreateDiscoveryResults(IDiscoveryResults **results);                   /* E_NOTIMPL */
VTP_EXPORT HRESULT_T VTP_CALL GetDiscoveryService(IDiscoveryService **discoveryService);             /* E_NOTIMPL */
#ifdef __cplusplus
}
#endif

#endif
