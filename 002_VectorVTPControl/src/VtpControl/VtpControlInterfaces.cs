// The native interfaces of VtpControlApi as vtable objects. The slot order mirrors stubs/VtpControlApi/VtpControlApi.h,
// which is its one source: each Vtbl below lists the slots in that order (cdecl; uint16_t strings are char*, a bool that
// comes out is bool*, one that goes in is int; enums are int). The records are in VtpControlRecords.cs.
namespace VtpControl
{
    public unsafe struct IObject { public Vtbl* lpVtbl; public struct Vtbl { public delegate* unmanaged[Cdecl]<IObject*, ushort> AddRef, Release; } }

    public unsafe struct IProgressNotificationHandler
    {
        public Vtbl* lpVtbl;
        public struct Vtbl { public delegate* unmanaged[Cdecl]<IProgressNotificationHandler*, ushort> AddRef, Release; public delegate* unmanaged[Cdecl]<IProgressNotificationHandler*, ushort, int, int> OnProgress; }
    }

    public unsafe struct IConnectionInfo
    {
        public Vtbl* lpVtbl;
        public struct Vtbl { public delegate* unmanaged[Cdecl]<IConnectionInfo*, ushort> AddRef, Release; public delegate* unmanaged[Cdecl]<IConnectionInfo*, int*, int> GetConnectionType; }
    }

    public unsafe struct IUsbConnectionInfo
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, ushort> AddRef, Release;
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, int*, int> GetConnectionType;
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, uint, int> SetHwType;
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, uint*, int> GetHwType;
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, uint, int> SetHwIndex;
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, uint*, int> GetHwIndex;
        }
    }

    public unsafe struct INetworkConnectionInfo
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, ushort> AddRef, Release;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, int*, int> GetConnectionType;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, uint, int> SetIpV4Address;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, uint*, int> GetIpV4Address;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, ushort, int> SetPort;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, ushort*, int> GetPort;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, char*, int> SetHostname;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, char*, uint*, int> GetHostname;
        }
    }

    public unsafe struct IInternetConnectionInfo
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            public delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, ushort> AddRef, Release;
            public delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, int*, int> GetConnectionType;
            public delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, char*, int> SetRemoteCoreFullConfig;
            public delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, char*, uint*, int> GetRemoteCoreFullConfig;
        }
    }

    public unsafe struct IControlServiceConnection
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            public delegate* unmanaged[Cdecl]<IControlServiceConnection*, ushort> AddRef, Release;
            public delegate* unmanaged[Cdecl]<IControlServiceConnection*, bool*, int> IsConnected;
            public delegate* unmanaged[Cdecl]<IControlServiceConnection*, IConnectionInfo**, int> GetConnectionInfo;
        }
    }

    public unsafe struct IControlServiceClient
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, ushort> AddRef, Release;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, uint*, int> GetHostName, GetDeviceDescription;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, int> SetDeviceDescription;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, VVersionInfo*, VVersionInfo*, int> GetVtpVersionInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, VDiskSpaceInfo*, int> GetDiskSpaceInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, _SYSTEMTIME*, _TIME_ZONE_INFORMATION*, int> GetDateAndTimeInformation, SetDateAndTimeInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, VImageInformation*, int> GetImageInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, VOsInformation*, int> GetOperatingSystemInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, uint*, uint*, int*, int> GetHardwareInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, bool*, bool*, int> GetExtendedRealTimeInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, int> EnableExtendedRealTime, DisableExtendedRealTime;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, bool*, uint*, int> GetPowerDownInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, uint, int> SetPowerDownTimeout;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, VHormState*, int> GetHormState;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, int> EnableHorm, DisableHorm, RebootDevice;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, int> GetLogFiles;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, IProgressNotificationHandler*, INetworkAdapterList**, int> StartGetNetworkAdapterConfiguration;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, INetworkAdapter*, IProgressNotificationHandler*, int> StartSetNetworkAdapterConfiguration;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, INetworkAdapter*, uint*, int> GetAdapterDnsServer;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, INetworkAdapter*, uint, int> SetAdapterDnsServer;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, IVtpApplicationList**, int> GetListOfInstalledApplications;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, IVtpApplication**, int> GetApplicationById;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, IVtpApplicationSetupInfo*, IProgressNotificationHandler*, int> StartInstallApplication;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, IVectorDriverConfiguration**, int> GetVectorDriverConfiguration;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, IAppChannelAssignmentList**, int> GetAppChannelAssignments;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, VAppChannelAssignment*, int> SetAppChannelAssignment;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, char*, uint, int> SetMaxNumberApplicationChannel;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, int> ImportAppChannelAssignments;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, uint*, int> ExportAppChannelAssignments;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, int> DownloadV3HWConfigTools;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, bool*, int> GetDriverSyncState;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, int, int> SetDriverSyncState;
        }
    }

    public unsafe struct IVtpApplication
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            public delegate* unmanaged[Cdecl]<IVtpApplication*, ushort> AddRef, Release;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, char*, uint*, int> GetApplicationId, GetDisplayName;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, VVersionInfo*, int> GetApplicationVersion;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, bool*, int> IsHidden, IsActive, IsExclusive;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, int*, int> GetAppInstallPartition;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, VAppPluginInformation*, int> GetPluginInformation;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, IRegistryValueList**, int> GetRegistryValueList;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, IProcessInformationList**, int> GetRemoteProcessInformationList;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, IVAppExecutableInformationList**, int> GetListOfAvailableExecutables;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, int> Activate, Deactivate;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, char*, char*, VAppProcessInformation2*, int> Start;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, int> StopAll;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, char*, char*, VAppProcessInformation2*, int> StopAllAndStart;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, char*, VAppExecutableStartConfiguration*, int> GetStartOptions, ChangeRemoteStartBehavior;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, IProgressNotificationHandler*, int> StartRemoteUninstall;
        }
    }

    /// <summary>
    /// The shape every list shares (AddRef, Release, GetCount, GetItem): GetItem copies a record into the block given or
    /// writes an object pointer (with a reference) into it.
    /// </summary>
    public unsafe struct IList
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            public delegate* unmanaged[Cdecl]<IList*, ushort> AddRef, Release;
            public delegate* unmanaged[Cdecl]<IList*, uint*, int> GetCount;
            public delegate* unmanaged[Cdecl]<IList*, uint, void*, int> GetItem;
        }
    }

    public unsafe struct IVtpApplicationList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IVAppExecutableInformationList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IProcessInformationList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IRegistryValueList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IAppChannelAssignmentList { public IList.Vtbl* lpVtbl; }
    public unsafe struct INetworkAdapterList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IFileList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IPathList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IIpV4AdapterList { public IList.Vtbl* lpVtbl; }

    public unsafe struct INetworkAdapter
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, ushort> AddRef, Release;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, char*, uint*, int> GetDescription;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, int*, int> GetInterfaceType;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, VIpv4Config*, int> GetIpv4Config, SetIpv4Config;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, IAdvancedNetworkParameters**, int> GetAdvancedNetworkParameters;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, int*, int> GetConnectionState;
        }
    }

    public unsafe struct IAdvancedNetworkParameters
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            public delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, ushort> AddRef, Release;
            public delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, int> EnableInterruptModeration, DisableInterruptModeration;
            public delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, int*, int> SetMaximumTransmissionUnitSize, GetMaximumTransmissionUnitSize, GetInterruptModerationState;
            public delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, ulong*, int> GetMacAddress;
        }
    }

    /// <summary>[16]</summary>
    public struct VXlCommonDrvConfig { public uint deviceCount, channelCount, deviceCfgSizeDll, channelCfgSizeDll; }

    /// <summary>[104] An all-zero version means none.</summary>
    public unsafe struct VXlDeviceDrvConfig
    {
        public uint hwType, hwIndex, articleNumber, serialNumber, channelStartIndex, channelCount;
        public fixed sbyte name[48];
        public VVersionInfo driverVersion, fwVersion;
    }

    public unsafe struct IVectorDriverConfiguration
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            public delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, ushort> AddRef, Release;
            public delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, VXlCommonDrvConfig*, int> GetXlCommonDriverConfig;
            public delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, VXlDeviceDrvConfig*, int*, int*, int> GetXlDeviceDriverConfig;
            public delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, s_xl_channel_drv_config_int*, int*, int*, int> GetXlChannelDriverConfig;
            public delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, uint, IAppChannelAssignmentList**, int> GetAppChannelAssignments;
        }
    }

    public unsafe struct IVtpApplicationSetupInfo
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, ushort> AddRef, Release;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int> SetApplicationId, SetDisplayName;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, int, int> SetAppInstallPartition;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int> SetInstallationFolder;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, VVersionInfo*, int> SetApplicationVersion;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, VAppExecutableInformation*, int> AddExecutable;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int> SetPluginSubfolder;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, VRegistryValue*, int> AddRegistryEntry;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, int> EnableExclusiveModeForSetup;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int, int> AddAdditionalFolder;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int> SetPostInstallExe;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, char*, int> AddSourceFile;
        }
    }

    // Interfaces 002 only holds as pointers (AddRef and Release alone).
    public unsafe struct IPrivateClient { public IObject.Vtbl* lpVtbl; }
    public unsafe struct IVtpLogService { public IObject.Vtbl* lpVtbl; }
    public unsafe struct IDiscoveryService { public IObject.Vtbl* lpVtbl; }
    public unsafe struct IDiscoveryResult { public IObject.Vtbl* lpVtbl; }
    public unsafe struct IDiscoveryResults { public IObject.Vtbl* lpVtbl; }
    public unsafe struct IDiscoveryResults2 { public IObject.Vtbl* lpVtbl; }
    public unsafe struct IBroadcastDiscoveryResults { public IObject.Vtbl* lpVtbl; }
}
