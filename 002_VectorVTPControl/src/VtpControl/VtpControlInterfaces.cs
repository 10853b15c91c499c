// The native interfaces of VtpControlApi as vtable objects. The slot order mirrors stubs/VtpControlApi/VtpControlApi.h,
// which is its one source: each Vtbl below holds the slots as void* fields in that order, each read through a property of
// its function-pointer type (cdecl; uint16_t strings are char*, a bool that comes out is bool*, one that goes in is int;
// enums are int). Mono 6.8 cannot lay out a struct whose fields are function pointers, hence fields plus properties.
// The records are in VtpControlRecords.cs.
namespace VtpControl
{
    /// <summary>
    /// Root shape of every interface in this namespace: a pointer to a table of cdecl function
    /// pointers whose first two entries are AddRef and Release. Because each interface keeps that
    /// prefix, wrappers can pass any interface pointer on as IObject*, as the INetworkAdapter and
    /// IDiscoveryResult constructors do.
    /// </summary>
    public unsafe struct IObject
    {
        /// <summary>
        /// The vtable pointer must stay the first and only field, so a pointer to this struct is a
        /// pointer to the native object whose first member is its vtable pointer.
        /// </summary>
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            /// <summary>
            /// Slots are raw void* fields because only fields take up storage. Their declaration
            /// order alone fixes the offsets, one pointer each, so Release sits at offset 8 on
            /// 64-bit and at offset 4 on 32-bit.
            /// </summary>
            private void* mAddRef, mRelease;
            /// <summary>
            /// The property reinterprets the stored slot as a cdecl function pointer each time it
            /// is read. In delegate* the last type is the return value and the first is the object
            /// the call is made on.
            /// </summary>
            public delegate* unmanaged[Cdecl]<IObject*, ushort> AddRef => (delegate* unmanaged[Cdecl]<IObject*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<IObject*, ushort> Release => (delegate* unmanaged[Cdecl]<IObject*, ushort>)mRelease;
        }
    }

    public unsafe struct IProgressNotificationHandler
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<IProgressNotificationHandler*, ushort> AddRef => (delegate* unmanaged[Cdecl]<IProgressNotificationHandler*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<IProgressNotificationHandler*, ushort> Release => (delegate* unmanaged[Cdecl]<IProgressNotificationHandler*, ushort>)mRelease;
            /// <summary>
            /// OnProgress is the third slot, two pointers from the start of the table.
            /// NativeProgressNotificationHandler starts with a void** mVtbl, so a block built on
            /// the managed side can stand in for this struct when its table has these three entries
            /// in this order.
            /// </summary>
            private void* mOnProgress;
            public delegate* unmanaged[Cdecl]<IProgressNotificationHandler*, ushort, int, int> OnProgress => (delegate* unmanaged[Cdecl]<IProgressNotificationHandler*, ushort, int, int>)mOnProgress;
        }
    }

    /// <summary>
    /// Shared prefix of the connection infos: IUsbConnectionInfo, INetworkConnectionInfo and
    /// IInternetConnectionInfo all begin with AddRef, Release and GetConnectionType in this order,
    /// so any of them can be read through this struct's table.
    /// </summary>
    public unsafe struct IConnectionInfo
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<IConnectionInfo*, ushort> AddRef => (delegate* unmanaged[Cdecl]<IConnectionInfo*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<IConnectionInfo*, ushort> Release => (delegate* unmanaged[Cdecl]<IConnectionInfo*, ushort>)mRelease;
            /// <summary>
            /// The connection type comes back as an int, the way every enum crosses this interface.
            /// </summary>
            private void* mGetConnectionType;
            public delegate* unmanaged[Cdecl]<IConnectionInfo*, int*, int> GetConnectionType => (delegate* unmanaged[Cdecl]<IConnectionInfo*, int*, int>)mGetConnectionType;
        }
    }

    /// <summary>
    /// USB connection info. After the shared prefix come setters and getters for a hardware type
    /// and a hardware index, both uint, the same pair of fields that __USB keeps.
    /// </summary>
    public unsafe struct IUsbConnectionInfo
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, ushort> AddRef => (delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, ushort> Release => (delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, ushort>)mRelease;
            private void* mGetConnectionType;
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, int*, int> GetConnectionType => (delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, int*, int>)mGetConnectionType;
            /// <summary>
            /// Setters take the value; the matching getter writes it through a pointer and returns
            /// only the result code.
            /// </summary>
            private void* mSetHwType;
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, uint, int> SetHwType => (delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, uint, int>)mSetHwType;
            private void* mGetHwType;
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, uint*, int> GetHwType => (delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, uint*, int>)mGetHwType;
            private void* mSetHwIndex;
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, uint, int> SetHwIndex => (delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, uint, int>)mSetHwIndex;
            private void* mGetHwIndex;
            public delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, uint*, int> GetHwIndex => (delegate* unmanaged[Cdecl]<IUsbConnectionInfo*, uint*, int>)mGetHwIndex;
        }
    }

    /// <summary>
    /// Network connection info, made by both CreateIPConnectionInfo and
    /// CreateHostnameConnectionInfo; it carries an IPv4 address with a port as well as a hostname.
    /// </summary>
    public unsafe struct INetworkConnectionInfo
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, ushort> AddRef => (delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, ushort> Release => (delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, ushort>)mRelease;
            private void* mGetConnectionType;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, int*, int> GetConnectionType => (delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, int*, int>)mGetConnectionType;
            /// <summary>
            /// The IPv4 address crosses as a uint and the port as a ushort, the same types as the
            /// ipV4Address and port fields of __IP.
            /// </summary>
            private void* mSetIpV4Address;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, uint, int> SetIpV4Address => (delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, uint, int>)mSetIpV4Address;
            private void* mGetIpV4Address;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, uint*, int> GetIpV4Address => (delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, uint*, int>)mGetIpV4Address;
            private void* mSetPort;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, ushort, int> SetPort => (delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, ushort, int>)mSetPort;
            private void* mGetPort;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, ushort*, int> GetPort => (delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, ushort*, int>)mGetPort;
            /// <summary>
            /// The hostname setter takes a UTF-16 string. The getter takes a caller buffer plus a
            /// uint*, the same pair as INetworkAdapter.GetDescription, which its wrapper reads
            /// through NativeInterop.ReadString.
            /// </summary>
            private void* mSetHostname;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, char*, int> SetHostname => (delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, char*, int>)mSetHostname;
            private void* mGetHostname;
            public delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, char*, uint*, int> GetHostname => (delegate* unmanaged[Cdecl]<INetworkConnectionInfo*, char*, uint*, int>)mGetHostname;
        }
    }

    /// <summary>
    /// Internet connection info, described after the shared prefix by a single configuration
    /// string.
    /// </summary>
    public unsafe struct IInternetConnectionInfo
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, ushort> AddRef => (delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, ushort> Release => (delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, ushort>)mRelease;
            private void* mGetConnectionType;
            public delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, int*, int> GetConnectionType => (delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, int*, int>)mGetConnectionType;
            /// <summary>
            /// The full remote configuration is set as one string and read back through the same
            /// buffer-and-uint* pair as the other string getters.
            /// </summary>
            private void* mSetRemoteCoreFullConfig;
            public delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, char*, int> SetRemoteCoreFullConfig => (delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, char*, int>)mSetRemoteCoreFullConfig;
            private void* mGetRemoteCoreFullConfig;
            public delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, char*, uint*, int> GetRemoteCoreFullConfig => (delegate* unmanaged[Cdecl]<IInternetConnectionInfo*, char*, uint*, int>)mGetRemoteCoreFullConfig;
        }
    }

    /// <summary>
    /// A session made by CreateControlServiceConnection; CreateControlServiceClient reads the
    /// pointer back out of its wrapper.
    /// </summary>
    public unsafe struct IControlServiceConnection
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<IControlServiceConnection*, ushort> AddRef => (delegate* unmanaged[Cdecl]<IControlServiceConnection*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<IControlServiceConnection*, ushort> Release => (delegate* unmanaged[Cdecl]<IControlServiceConnection*, ushort>)mRelease;
            /// <summary>
            /// IsConnected writes through a bool*, which in C# points at a one-byte value; a bool
            /// going into a slot is passed as an int instead.
            /// </summary>
            private void* mIsConnected;
            public delegate* unmanaged[Cdecl]<IControlServiceConnection*, bool*, int> IsConnected => (delegate* unmanaged[Cdecl]<IControlServiceConnection*, bool*, int>)mIsConnected;
            /// <summary>
            /// The double pointer is an out parameter: the slot stores an IConnectionInfo* in the
            /// caller's variable.
            /// </summary>
            private void* mGetConnectionInfo;
            public delegate* unmanaged[Cdecl]<IControlServiceConnection*, IConnectionInfo**, int> GetConnectionInfo => (delegate* unmanaged[Cdecl]<IControlServiceConnection*, IConnectionInfo**, int>)mGetConnectionInfo;
        }
    }

    /// <summary>
    /// Main client interface, with slots in table order from host name through driver sync state.
    /// Every slot after Release returns an int result code, like the slots whose wrappers elsewhere
    /// return that code as VtpResult. Values come out through pointer arguments, and the Start…
    /// slots take an IProgressNotificationHandler.
    /// </summary>
    public unsafe struct IControlServiceClient
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, ushort> AddRef => (delegate* unmanaged[Cdecl]<IControlServiceClient*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, ushort> Release => (delegate* unmanaged[Cdecl]<IControlServiceClient*, ushort>)mRelease;
            /// <summary>
            /// One declaration can hold several slots, and their order within it is the table
            /// order. The properties after it may come in any order, since they take no storage.
            /// </summary>
            private void* mGetHostName, mGetDeviceDescription;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, uint*, int> GetHostName => (delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, uint*, int>)mGetHostName;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, uint*, int> GetDeviceDescription => (delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, uint*, int>)mGetDeviceDescription;
            private void* mSetDeviceDescription;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, int> SetDeviceDescription => (delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, int>)mSetDeviceDescription;
            private void* mGetVtpVersionInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, VVersionInfo*, VVersionInfo*, int> GetVtpVersionInformation => (delegate* unmanaged[Cdecl]<IControlServiceClient*, VVersionInfo*, VVersionInfo*, int>)mGetVtpVersionInformation;
            /// <summary>
            /// Disk space comes back in one VDiskSpaceInfo record by pointer.
            /// </summary>
            private void* mGetDiskSpaceInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, VDiskSpaceInfo*, int> GetDiskSpaceInformation => (delegate* unmanaged[Cdecl]<IControlServiceClient*, VDiskSpaceInfo*, int>)mGetDiskSpaceInformation;
            /// <summary>
            /// Get and Set share one signature over a _SYSTEMTIME and a _TIME_ZONE_INFORMATION
            /// record.
            /// </summary>
            private void* mGetDateAndTimeInformation, mSetDateAndTimeInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, _SYSTEMTIME*, _TIME_ZONE_INFORMATION*, int> GetDateAndTimeInformation => (delegate* unmanaged[Cdecl]<IControlServiceClient*, _SYSTEMTIME*, _TIME_ZONE_INFORMATION*, int>)mGetDateAndTimeInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, _SYSTEMTIME*, _TIME_ZONE_INFORMATION*, int> SetDateAndTimeInformation => (delegate* unmanaged[Cdecl]<IControlServiceClient*, _SYSTEMTIME*, _TIME_ZONE_INFORMATION*, int>)mSetDateAndTimeInformation;
            /// <summary>
            /// Image and operating system information each come back in one record by pointer.
            /// </summary>
            private void* mGetImageInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, VImageInformation*, int> GetImageInformation => (delegate* unmanaged[Cdecl]<IControlServiceClient*, VImageInformation*, int>)mGetImageInformation;
            private void* mGetOperatingSystemInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, VOsInformation*, int> GetOperatingSystemInformation => (delegate* unmanaged[Cdecl]<IControlServiceClient*, VOsInformation*, int>)mGetOperatingSystemInformation;
            /// <summary>
            /// Three values come out in one call, two as uint and one as int.
            /// </summary>
            private void* mGetHardwareInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, uint*, uint*, int*, int> GetHardwareInformation => (delegate* unmanaged[Cdecl]<IControlServiceClient*, uint*, uint*, int*, int>)mGetHardwareInformation;
            /// <summary>
            /// Two bools come out in one call, each of them one byte.
            /// </summary>
            private void* mGetExtendedRealTimeInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, bool*, bool*, int> GetExtendedRealTimeInformation => (delegate* unmanaged[Cdecl]<IControlServiceClient*, bool*, bool*, int>)mGetExtendedRealTimeInformation;
            /// <summary>
            /// Enable and Disable take no arguments beyond the client and sit in consecutive slots.
            /// </summary>
            private void* mEnableExtendedRealTime, mDisableExtendedRealTime;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, int> EnableExtendedRealTime => (delegate* unmanaged[Cdecl]<IControlServiceClient*, int>)mEnableExtendedRealTime;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, int> DisableExtendedRealTime => (delegate* unmanaged[Cdecl]<IControlServiceClient*, int>)mDisableExtendedRealTime;
            private void* mGetPowerDownInformation;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, bool*, uint*, int> GetPowerDownInformation => (delegate* unmanaged[Cdecl]<IControlServiceClient*, bool*, uint*, int>)mGetPowerDownInformation;
            /// <summary>
            /// The timeout goes in as a uint; GetPowerDownInformation above returns a bool and a
            /// uint through pointers.
            /// </summary>
            private void* mSetPowerDownTimeout;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, uint, int> SetPowerDownTimeout => (delegate* unmanaged[Cdecl]<IControlServiceClient*, uint, int>)mSetPowerDownTimeout;
            /// <summary>
            /// The state comes back in a VHormState record, not in an int like the enums.
            /// </summary>
            private void* mGetHormState;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, VHormState*, int> GetHormState => (delegate* unmanaged[Cdecl]<IControlServiceClient*, VHormState*, int>)mGetHormState;
            /// <summary>
            /// Three adjacent slots declared together: EnableHorm, DisableHorm, then RebootDevice.
            /// </summary>
            private void* mEnableHorm, mDisableHorm, mRebootDevice;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, int> EnableHorm => (delegate* unmanaged[Cdecl]<IControlServiceClient*, int>)mEnableHorm;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, int> DisableHorm => (delegate* unmanaged[Cdecl]<IControlServiceClient*, int>)mDisableHorm;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, int> RebootDevice => (delegate* unmanaged[Cdecl]<IControlServiceClient*, int>)mRebootDevice;
            /// <summary>
            /// A single string goes in, and only the result code comes back.
            /// </summary>
            private void* mGetLogFiles;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, int> GetLogFiles => (delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, int>)mGetLogFiles;
            /// <summary>
            /// The handler comes before the out list here. NativeNetworkAdapterList.mNativeList has
            /// type INetworkAdapterList*, so its address fits this last parameter.
            /// </summary>
            private void* mStartGetNetworkAdapterConfiguration;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, IProgressNotificationHandler*, INetworkAdapterList**, int> StartGetNetworkAdapterConfiguration => (delegate* unmanaged[Cdecl]<IControlServiceClient*, IProgressNotificationHandler*, INetworkAdapterList**, int>)mStartGetNetworkAdapterConfiguration;
            /// <summary>
            /// Here the adapter comes first and the handler last, the reverse of the Get slot's
            /// handler-then-list order.
            /// </summary>
            private void* mStartSetNetworkAdapterConfiguration;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, INetworkAdapter*, IProgressNotificationHandler*, int> StartSetNetworkAdapterConfiguration => (delegate* unmanaged[Cdecl]<IControlServiceClient*, INetworkAdapter*, IProgressNotificationHandler*, int>)mStartSetNetworkAdapterConfiguration;
            /// <summary>
            /// The DNS server of the given adapter comes out through a uint*, and goes in as a uint
            /// in the Set slot.
            /// </summary>
            private void* mGetAdapterDnsServer;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, INetworkAdapter*, uint*, int> GetAdapterDnsServer => (delegate* unmanaged[Cdecl]<IControlServiceClient*, INetworkAdapter*, uint*, int>)mGetAdapterDnsServer;
            private void* mSetAdapterDnsServer;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, INetworkAdapter*, uint, int> SetAdapterDnsServer => (delegate* unmanaged[Cdecl]<IControlServiceClient*, INetworkAdapter*, uint, int>)mSetAdapterDnsServer;
            /// <summary>
            /// The list type here is the one AppListBase takes and releases on Dispose.
            /// </summary>
            private void* mGetListOfInstalledApplications;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, IVtpApplicationList**, int> GetListOfInstalledApplications => (delegate* unmanaged[Cdecl]<IControlServiceClient*, IVtpApplicationList**, int>)mGetListOfInstalledApplications;
            /// <summary>
            /// The id goes in as a UTF-16 string; the application comes back through the double
            /// pointer.
            /// </summary>
            private void* mGetApplicationById;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, IVtpApplication**, int> GetApplicationById => (delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, IVtpApplication**, int>)mGetApplicationById;
            /// <summary>
            /// Takes the setup info object that VtpApplicationSetupInfo builds and fills, plus a
            /// progress handler.
            /// </summary>
            private void* mStartInstallApplication;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, IVtpApplicationSetupInfo*, IProgressNotificationHandler*, int> StartInstallApplication => (delegate* unmanaged[Cdecl]<IControlServiceClient*, IVtpApplicationSetupInfo*, IProgressNotificationHandler*, int>)mStartInstallApplication;
            private void* mGetVectorDriverConfiguration;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, IVectorDriverConfiguration**, int> GetVectorDriverConfiguration => (delegate* unmanaged[Cdecl]<IControlServiceClient*, IVectorDriverConfiguration**, int>)mGetVectorDriverConfiguration;
            /// <summary>
            /// The list type here is the one AppChannelListBase takes and releases.
            /// </summary>
            private void* mGetAppChannelAssignments;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, IAppChannelAssignmentList**, int> GetAppChannelAssignments => (delegate* unmanaged[Cdecl]<IControlServiceClient*, IAppChannelAssignmentList**, int>)mGetAppChannelAssignments;
            /// <summary>
            /// One channel assignment record goes in by pointer.
            /// </summary>
            private void* mSetAppChannelAssignment;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, VAppChannelAssignment*, int> SetAppChannelAssignment => (delegate* unmanaged[Cdecl]<IControlServiceClient*, VAppChannelAssignment*, int>)mSetAppChannelAssignment;
            /// <summary>
            /// Two strings and a uint go in together.
            /// </summary>
            private void* mSetMaxNumberApplicationChannel;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, char*, uint, int> SetMaxNumberApplicationChannel => (delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, char*, uint, int>)mSetMaxNumberApplicationChannel;
            /// <summary>
            /// Import takes one string; Export reads back through the buffer-and-uint* pair that
            /// the other string getters use.
            /// </summary>
            private void* mImportAppChannelAssignments;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, int> ImportAppChannelAssignments => (delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, int>)mImportAppChannelAssignments;
            private void* mExportAppChannelAssignments;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, uint*, int> ExportAppChannelAssignments => (delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, uint*, int>)mExportAppChannelAssignments;
            private void* mDownloadV3HWConfigTools;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, int> DownloadV3HWConfigTools => (delegate* unmanaged[Cdecl]<IControlServiceClient*, char*, int>)mDownloadV3HWConfigTools;
            private void* mGetDriverSyncState;
            /// <summary>
            /// The getter writes a one-byte bool while the setter below takes an int, the two
            /// directions of the bool rule for this interface.
            /// </summary>
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, bool*, int> GetDriverSyncState => (delegate* unmanaged[Cdecl]<IControlServiceClient*, bool*, int>)mGetDriverSyncState;
            private void* mSetDriverSyncState;
            public delegate* unmanaged[Cdecl]<IControlServiceClient*, int, int> SetDriverSyncState => (delegate* unmanaged[Cdecl]<IControlServiceClient*, int, int>)mSetDriverSyncState;
        }
    }

    /// <summary>
    /// An installed application. Lists of its registry values, processes and executables come out
    /// through double pointers, and their types are the ones the collection and enumerator wrappers
    /// take.
    /// </summary>
    public unsafe struct IVtpApplication
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, ushort> AddRef => (delegate* unmanaged[Cdecl]<IVtpApplication*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, ushort> Release => (delegate* unmanaged[Cdecl]<IVtpApplication*, ushort>)mRelease;
            private void* mGetApplicationId, mGetDisplayName;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, char*, uint*, int> GetApplicationId => (delegate* unmanaged[Cdecl]<IVtpApplication*, char*, uint*, int>)mGetApplicationId;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, char*, uint*, int> GetDisplayName => (delegate* unmanaged[Cdecl]<IVtpApplication*, char*, uint*, int>)mGetDisplayName;
            private void* mGetApplicationVersion;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, VVersionInfo*, int> GetApplicationVersion => (delegate* unmanaged[Cdecl]<IVtpApplication*, VVersionInfo*, int>)mGetApplicationVersion;
            /// <summary>
            /// Three bool getters declared together, in table order IsHidden, IsActive,
            /// IsExclusive.
            /// </summary>
            private void* mIsHidden, mIsActive, mIsExclusive;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, bool*, int> IsHidden => (delegate* unmanaged[Cdecl]<IVtpApplication*, bool*, int>)mIsHidden;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, bool*, int> IsActive => (delegate* unmanaged[Cdecl]<IVtpApplication*, bool*, int>)mIsActive;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, bool*, int> IsExclusive => (delegate* unmanaged[Cdecl]<IVtpApplication*, bool*, int>)mIsExclusive;
            /// <summary>
            /// The partition comes back as an int; VtpApplicationSetupInfo.SetAppInstallPartition
            /// sends it in the same way.
            /// </summary>
            private void* mGetAppInstallPartition;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, int*, int> GetAppInstallPartition => (delegate* unmanaged[Cdecl]<IVtpApplication*, int*, int>)mGetAppInstallPartition;
            private void* mGetPluginInformation;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, VAppPluginInformation*, int> GetPluginInformation => (delegate* unmanaged[Cdecl]<IVtpApplication*, VAppPluginInformation*, int>)mGetPluginInformation;
            /// <summary>
            /// Registry values, process information and executables each come back as a list of
            /// their own IList-shaped type.
            /// </summary>
            private void* mGetRegistryValueList;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, IRegistryValueList**, int> GetRegistryValueList => (delegate* unmanaged[Cdecl]<IVtpApplication*, IRegistryValueList**, int>)mGetRegistryValueList;
            private void* mGetRemoteProcessInformationList;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, IProcessInformationList**, int> GetRemoteProcessInformationList => (delegate* unmanaged[Cdecl]<IVtpApplication*, IProcessInformationList**, int>)mGetRemoteProcessInformationList;
            private void* mGetListOfAvailableExecutables;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, IVAppExecutableInformationList**, int> GetListOfAvailableExecutables => (delegate* unmanaged[Cdecl]<IVtpApplication*, IVAppExecutableInformationList**, int>)mGetListOfAvailableExecutables;
            /// <summary>
            /// Activate and Deactivate take no arguments beyond the application.
            /// </summary>
            private void* mActivate, mDeactivate;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, int> Activate => (delegate* unmanaged[Cdecl]<IVtpApplication*, int>)mActivate;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, int> Deactivate => (delegate* unmanaged[Cdecl]<IVtpApplication*, int>)mDeactivate;
            /// <summary>
            /// Start takes two strings and a pointer to a VAppProcessInformation2 record.
            /// </summary>
            private void* mStart;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, char*, char*, VAppProcessInformation2*, int> Start => (delegate* unmanaged[Cdecl]<IVtpApplication*, char*, char*, VAppProcessInformation2*, int>)mStart;
            /// <summary>
            /// StopAll takes no arguments beyond the application.
            /// </summary>
            private void* mStopAll;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, int> StopAll => (delegate* unmanaged[Cdecl]<IVtpApplication*, int>)mStopAll;
            /// <summary>
            /// Same signature as Start, in its own slot further down the table.
            /// </summary>
            private void* mStopAllAndStart;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, char*, char*, VAppProcessInformation2*, int> StopAllAndStart => (delegate* unmanaged[Cdecl]<IVtpApplication*, char*, char*, VAppProcessInformation2*, int>)mStopAllAndStart;
            /// <summary>
            /// GetStartOptions and ChangeRemoteStartBehavior share one signature: a string and a
            /// VAppExecutableStartConfiguration record by pointer.
            /// </summary>
            private void* mGetStartOptions, mChangeRemoteStartBehavior;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, char*, VAppExecutableStartConfiguration*, int> GetStartOptions => (delegate* unmanaged[Cdecl]<IVtpApplication*, char*, VAppExecutableStartConfiguration*, int>)mGetStartOptions;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, char*, VAppExecutableStartConfiguration*, int> ChangeRemoteStartBehavior => (delegate* unmanaged[Cdecl]<IVtpApplication*, char*, VAppExecutableStartConfiguration*, int>)mChangeRemoteStartBehavior;
            /// <summary>
            /// Takes only a progress handler, like the other Start… slots that report progress.
            /// </summary>
            private void* mStartRemoteUninstall;
            public delegate* unmanaged[Cdecl]<IVtpApplication*, IProgressNotificationHandler*, int> StartRemoteUninstall => (delegate* unmanaged[Cdecl]<IVtpApplication*, IProgressNotificationHandler*, int>)mStartRemoteUninstall;
        }
    }

    /// <summary>
    /// The shape every list shares (AddRef, Release, GetCount, GetItem): GetItem copies a record into the block given or
    /// writes an object pointer (with a reference) into it.
    /// </summary>
    public unsafe struct IList
    {
        /// <summary>
        /// Every list interface below stores a pointer to this vtable type, so all nine share these
        /// four slots.
        /// </summary>
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<IList*, ushort> AddRef => (delegate* unmanaged[Cdecl]<IList*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<IList*, ushort> Release => (delegate* unmanaged[Cdecl]<IList*, ushort>)mRelease;
            private void* mGetCount;
            public delegate* unmanaged[Cdecl]<IList*, uint*, int> GetCount => (delegate* unmanaged[Cdecl]<IList*, uint*, int>)mGetCount;
            /// <summary>
            /// GetItem takes a uint index and an untyped destination. The enumerators pass a record
            /// wrapper's native block for record lists and the address of an interface pointer for
            /// object lists, so the caller must know which kind the list holds.
            /// </summary>
            private void* mGetItem;
            public delegate* unmanaged[Cdecl]<IList*, uint, void*, int> GetItem => (delegate* unmanaged[Cdecl]<IList*, uint, void*, int>)mGetItem;
        }
    }

    /// <summary>
    /// Distinct struct types keep the list kinds apart at compile time, while each holds the same
    /// IList.Vtbl*, so their tables share one layout.
    /// </summary>
    public unsafe struct IVtpApplicationList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IVAppExecutableInformationList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IProcessInformationList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IRegistryValueList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IAppChannelAssignmentList { public IList.Vtbl* lpVtbl; }
    public unsafe struct INetworkAdapterList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IFileList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IPathList { public IList.Vtbl* lpVtbl; }
    public unsafe struct IIpV4AdapterList { public IList.Vtbl* lpVtbl; }

    /// <summary>
    /// One network adapter; its wrapper in Vector.VTP.Control calls these slots directly through
    /// lpVtbl.
    /// </summary>
    public unsafe struct INetworkAdapter
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, ushort> AddRef => (delegate* unmanaged[Cdecl]<INetworkAdapter*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, ushort> Release => (delegate* unmanaged[Cdecl]<INetworkAdapter*, ushort>)mRelease;
            /// <summary>
            /// A buffer-and-uint* string getter, which the wrapper reads through
            /// NativeInterop.ReadString.
            /// </summary>
            private void* mGetDescription;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, char*, uint*, int> GetDescription => (delegate* unmanaged[Cdecl]<INetworkAdapter*, char*, uint*, int>)mGetDescription;
            private void* mGetInterfaceType;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, int*, int> GetInterfaceType => (delegate* unmanaged[Cdecl]<INetworkAdapter*, int*, int>)mGetInterfaceType;
            /// <summary>
            /// Get and Set share the VIpv4Config* signature; the wrapper passes a VIpv4Config
            /// wrapper's native block to both.
            /// </summary>
            private void* mGetIpv4Config, mSetIpv4Config;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, VIpv4Config*, int> GetIpv4Config => (delegate* unmanaged[Cdecl]<INetworkAdapter*, VIpv4Config*, int>)mGetIpv4Config;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, VIpv4Config*, int> SetIpv4Config => (delegate* unmanaged[Cdecl]<INetworkAdapter*, VIpv4Config*, int>)mSetIpv4Config;
            /// <summary>
            /// Returns a separate object through a double pointer; the wrapper builds an
            /// IAdvancedNetworkParameters around it only when it is non-null.
            /// </summary>
            private void* mGetAdvancedNetworkParameters;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, IAdvancedNetworkParameters**, int> GetAdvancedNetworkParameters => (delegate* unmanaged[Cdecl]<INetworkAdapter*, IAdvancedNetworkParameters**, int>)mGetAdvancedNetworkParameters;
            /// <summary>
            /// The connection state comes back as an int, which the wrapper casts to
            /// VNetworkConnectionState.
            /// </summary>
            private void* mGetConnectionState;
            public delegate* unmanaged[Cdecl]<INetworkAdapter*, int*, int> GetConnectionState => (delegate* unmanaged[Cdecl]<INetworkAdapter*, int*, int>)mGetConnectionState;
        }
    }

    public unsafe struct IAdvancedNetworkParameters
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, ushort> AddRef => (delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, ushort> Release => (delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, ushort>)mRelease;
            /// <summary>
            /// Enable and Disable take no arguments; the current state is read back through
            /// GetInterruptModerationState below.
            /// </summary>
            private void* mEnableInterruptModeration, mDisableInterruptModeration;
            public delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, int> EnableInterruptModeration => (delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, int>)mEnableInterruptModeration;
            public delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, int> DisableInterruptModeration => (delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, int>)mDisableInterruptModeration;
            /// <summary>
            /// Set takes an int* rather than an int, so the slot can write a value back; the
            /// wrapper's SetMaximumTransmissionUnitSize copies that value into its ref argument.
            /// </summary>
            private void* mSetMaximumTransmissionUnitSize, mGetMaximumTransmissionUnitSize, mGetInterruptModerationState;
            public delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, int*, int> SetMaximumTransmissionUnitSize => (delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, int*, int>)mSetMaximumTransmissionUnitSize;
            public delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, int*, int> GetMaximumTransmissionUnitSize => (delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, int*, int>)mGetMaximumTransmissionUnitSize;
            public delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, int*, int> GetInterruptModerationState => (delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, int*, int>)mGetInterruptModerationState;
            /// <summary>
            /// The MAC address comes back as a ulong through the pointer.
            /// </summary>
            private void* mGetMacAddress;
            public delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, ulong*, int> GetMacAddress => (delegate* unmanaged[Cdecl]<IAdvancedNetworkParameters*, ulong*, int>)mGetMacAddress;
        }
    }

    /// <summary>[16]</summary>
    public struct VXlCommonDrvConfig { public uint deviceCount, channelCount, deviceCfgSizeDll, channelCfgSizeDll; }

    /// <summary>[104] An all-zero version means none.</summary>
    public unsafe struct VXlDeviceDrvConfig
    {
        /// <summary>
        /// Six uints take 24 bytes and name takes 48 more, so of the 104 in the summary 32 are left
        /// for the two VVersionInfo fields, 16 each.
        /// </summary>
        public uint hwType, hwIndex, articleNumber, serialNumber, channelStartIndex, channelCount;
        /// <summary>
        /// A fixed buffer keeps the 48 name bytes inside the struct, where the native record has
        /// them, instead of behind a pointer.
        /// </summary>
        public fixed sbyte name[48];
        public VVersionInfo driverVersion, fwVersion;
    }

    /// <summary>
    /// Driver configuration object. Its getters take caller records: the common config, a
    /// VXlDeviceDrvConfig with two int* beside it, and an s_xl_channel_drv_config_int with two int*
    /// beside it.
    /// </summary>
    public unsafe struct IVectorDriverConfiguration
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, ushort> AddRef => (delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, ushort> Release => (delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, ushort>)mRelease;
            /// <summary>
            /// The common config is four uints, 16 bytes, the size its summary gives.
            /// </summary>
            private void* mGetXlCommonDriverConfig;
            public delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, VXlCommonDrvConfig*, int> GetXlCommonDriverConfig => (delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, VXlCommonDrvConfig*, int>)mGetXlCommonDriverConfig;
            private void* mGetXlDeviceDriverConfig;
            public delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, VXlDeviceDrvConfig*, int*, int*, int> GetXlDeviceDriverConfig => (delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, VXlDeviceDrvConfig*, int*, int*, int>)mGetXlDeviceDriverConfig;
            private void* mGetXlChannelDriverConfig;
            public delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, s_xl_channel_drv_config_int*, int*, int*, int> GetXlChannelDriverConfig => (delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, s_xl_channel_drv_config_int*, int*, int*, int>)mGetXlChannelDriverConfig;
            /// <summary>
            /// Unlike the client's GetAppChannelAssignments, this one takes a uint before the out
            /// list.
            /// </summary>
            private void* mGetAppChannelAssignments;
            public delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, uint, IAppChannelAssignmentList**, int> GetAppChannelAssignments => (delegate* unmanaged[Cdecl]<IVectorDriverConfiguration*, uint, IAppChannelAssignmentList**, int>)mGetAppChannelAssignments;
        }
    }

    /// <summary>
    /// Table of the setup info object. VtpApplicationSetupInfo calls each slot through its Slots
    /// property, and those calls depend on the declaration order here.
    /// </summary>
    public unsafe struct IVtpApplicationSetupInfo
    {
        public Vtbl* lpVtbl;
        public struct Vtbl
        {
            private void* mAddRef, mRelease;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, ushort> AddRef => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, ushort>)mAddRef;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, ushort> Release => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, ushort>)mRelease;
            /// <summary>
            /// The string setters take UTF-16 strings, which the wrapper pins with fixed for the
            /// call.
            /// </summary>
            private void* mSetApplicationId, mSetDisplayName;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int> SetApplicationId => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int>)mSetApplicationId;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int> SetDisplayName => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int>)mSetDisplayName;
            private void* mSetAppInstallPartition;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, int, int> SetAppInstallPartition => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, int, int>)mSetAppInstallPartition;
            private void* mSetInstallationFolder;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int> SetInstallationFolder => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int>)mSetInstallationFolder;
            private void* mSetApplicationVersion;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, VVersionInfo*, int> SetApplicationVersion => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, VVersionInfo*, int>)mSetApplicationVersion;
            /// <summary>
            /// AddExecutable and AddRegistryEntry take records by pointer, which the wrapper takes
            /// from the argument's native block.
            /// </summary>
            private void* mAddExecutable;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, VAppExecutableInformation*, int> AddExecutable => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, VAppExecutableInformation*, int>)mAddExecutable;
            private void* mSetPluginSubfolder;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int> SetPluginSubfolder => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int>)mSetPluginSubfolder;
            private void* mAddRegistryEntry;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, VRegistryValue*, int> AddRegistryEntry => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, VRegistryValue*, int>)mAddRegistryEntry;
            private void* mEnableExclusiveModeForSetup;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, int> EnableExclusiveModeForSetup => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, int>)mEnableExclusiveModeForSetup;
            /// <summary>
            /// The int after the path is the writeFilterExclusion flag, which the wrapper passes as
            /// 1 or 0.
            /// </summary>
            private void* mAddAdditionalFolder;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int, int> AddAdditionalFolder => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int, int>)mAddAdditionalFolder;
            private void* mSetPostInstallExe;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int> SetPostInstallExe => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, int>)mSetPostInstallExe;
            /// <summary>
            /// The source path comes first, then the target; the wrapper pins both for the one
            /// call.
            /// </summary>
            private void* mAddSourceFile;
            public delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, char*, int> AddSourceFile => (delegate* unmanaged[Cdecl]<IVtpApplicationSetupInfo*, char*, char*, int>)mAddSourceFile;
        }
    }

    // Interfaces 002 only holds as pointers (AddRef and Release alone).
    public unsafe struct IPrivateClient { public IObject.Vtbl* lpVtbl; }
    /// <summary>
    /// These structs hold an IObject.Vtbl*, so only AddRef and Release can be called through them,
    /// whatever else the native tables hold.
    /// </summary>
    public unsafe struct IVtpLogService { public IObject.Vtbl* lpVtbl; }
    public unsafe struct IDiscoveryService { public IObject.Vtbl* lpVtbl; }
    /// <summary>
    /// The IDiscoveryResult wrapper hands this pointer to its base as an IObject*, which matches
    /// this declaration.
    /// </summary>
    public unsafe struct IDiscoveryResult { public IObject.Vtbl* lpVtbl; }
    /// <summary>
    /// IDiscoveryResults and IDiscoveryResults2 are separate types with the same AddRef and Release
    /// table.
    /// </summary>
    public unsafe struct IDiscoveryResults { public IObject.Vtbl* lpVtbl; }
    public unsafe struct IDiscoveryResults2 { public IObject.Vtbl* lpVtbl; }
    public unsafe struct IBroadcastDiscoveryResults { public IObject.Vtbl* lpVtbl; }
}
