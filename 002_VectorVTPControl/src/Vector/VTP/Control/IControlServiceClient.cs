/*
 * Forwards each method to one slot of the native client's vtable, converting .NET arguments going
 * in and native results coming out. Strings go in as pinned UTF-16 pointers and come back through
 * NativeInterop.ReadString. Info objects are created first so the slot can fill their native
 * storage, and versions, times and lists are converted by NativeInterop helpers or wrapped in
 * their classes. Every method returns the slot's status as a VtpResult, and out parameters are set
 * on failure too. Start… methods wrap the delegate in a native progress handler only for the call.
 */
using System;

namespace Vector.VTP.Control
{
    /// <summary>
    /// Controls one device over a control service connection (ControlAPI.CreateControlServiceClient). Each call runs
    /// the native client's slot of the same name; Start… calls return at once and report through their handler.
    /// </summary>
    public class IControlServiceClient : IObject
    {
        public unsafe IControlServiceClient(VtpControl.IControlServiceClient* client)
            : base((VtpControl.IObject*)client)
        {
        }

        public unsafe VtpControl.IControlServiceClient* Native()
        {
            return (VtpControl.IControlServiceClient*)mObject;
        }

        private unsafe VtpControl.IControlServiceClient.Vtbl* Slots
        {
            // The vtable is read again from the current native object on each use, not cached.
            get { return Native()->lpVtbl; }
        }

        #region Identity

        public unsafe VtpResult GetHostName(out string hostName)
        {
            return NativeInterop.ReadString(Native(), Slots->GetHostName, out hostName);
        }

        public unsafe VtpResult GetDeviceDescription(out string description)
        {
            return NativeInterop.ReadString(Native(), Slots->GetDeviceDescription, out description);
        }

        public unsafe VtpResult SetDeviceDescription(string description)
        {
            fixed (char* text = description)
            {
                return Slots->SetDeviceDescription(Native(), text);
            }
        }

        public unsafe VtpResult GetVtpVersionInformation(out Version libraryVersion, out Version driverVersion)
        {
            VtpControl.VVersionInfo library = default(VtpControl.VVersionInfo), driver = default(VtpControl.VVersionInfo);
            // InitVersionInfo prepares each struct and returns the pointer passed to the slot; on
            // a negative status both versions are null rather than converted from unfilled
            // structs.
            int hr = Slots->GetVtpVersionInformation(Native(), NativeInterop.InitVersionInfo(&library), NativeInterop.InitVersionInfo(&driver));
            libraryVersion = hr >= 0 ? NativeInterop.ToVersion(&library) : null;
            driverVersion = hr >= 0 ? NativeInterop.ToVersion(&driver) : null;
            return hr;
        }

        public unsafe VtpResult GetDiskSpaceInformation(out VDiskSpaceInfo info)
        {
            // The wrapper is built before the call so its native storage exists for the slot to
            // write; the caller gets the object even when the status is negative.
            info = new VDiskSpaceInfo();
            return Slots->GetDiskSpaceInformation(Native(), info.Native());
        }

        public unsafe VtpResult GetImageInformation(out VImageInformation info)
        {
            info = new VImageInformation();
            return Slots->GetImageInformation(Native(), info.Native());
        }

        public unsafe VtpResult GetOperatingSystemInformation(out VOsInformation info)
        {
            info = new VOsInformation();
            return Slots->GetOperatingSystemInformation(Native(), info.Native());
        }

        public unsafe VtpResult GetHardwareInformation(out uint serialNumber, out uint articleNumber, out VHardwareType hardwareType)
        {
            // Locals are passed because the address of an out parameter cannot be taken without
            // fixed; they are copied out whatever the status, so a failed call gives 0, 0 and
            // VNONE.
            uint serial = 0, article = 0;
            int type = 0;
            int hr = Slots->GetHardwareInformation(Native(), &serial, &article, &type);
            serialNumber = serial;
            articleNumber = article;
            hardwareType = (VHardwareType)type;
            return hr;
        }

        #endregion

        #region Date and time

        /// <summary>The device's clock (UTC) and its time zone.</summary>
        public unsafe VtpResult GetDateAndTimeInformation(out DateTime utcTime, out TimeZoneInfo timeZone)
        {
            _SYSTEMTIME time = default(_SYSTEMTIME);
            _TIME_ZONE_INFORMATION zone = default(_TIME_ZONE_INFORMATION);
            int hr = Slots->GetDateAndTimeInformation(Native(), &time, &zone);
            // A negative status gives DateTime.MinValue and a null time zone instead of converting
            // unfilled structs.
            utcTime = hr >= 0 ? NativeInterop.ToDateTime(&time) : DateTime.MinValue;
            timeZone = hr >= 0 ? NativeInterop.ToTimeZoneInfo(&zone) : null;
            return hr;
        }

        public unsafe VtpResult SetDateAndTimeInformation(DateTime time, TimeZoneInfo timeZone)
        {
            _SYSTEMTIME utc = NativeInterop.ToSystemTime(time);
            _TIME_ZONE_INFORMATION zone = default(_TIME_ZONE_INFORMATION);
            // FromTimeZoneInfo fills the zero-initialized struct in place before the slot receives
            // it.
            NativeInterop.FromTimeZoneInfo(timeZone, &zone);
            return Slots->SetDateAndTimeInformation(Native(), &utc, &zone);
        }

        #endregion

        #region Power and boot modes

        public unsafe VtpResult GetExtendedRealTimeInformation(out bool supported, out bool enabled)
        {
            bool isSupported = false, isEnabled = false;
            // The two flags are read into locals for the same reason as the hardware numbers, and
            // both stay false if the slot writes nothing.
            int hr = Slots->GetExtendedRealTimeInformation(Native(), &isSupported, &isEnabled);
            supported = isSupported;
            enabled = isEnabled;
            return hr;
        }

        public unsafe VtpResult EnableExtendedRealTime()
        {
            return Slots->EnableExtendedRealTime(Native());
        }

        public unsafe VtpResult DisableExtendedRealTime()
        {
            return Slots->DisableExtendedRealTime(Native());
        }

        public unsafe VtpResult GetPowerDownInformation(out bool supported, out uint delay)
        {
            bool isSupported = false;
            uint seconds = 0;
            int hr = Slots->GetPowerDownInformation(Native(), &isSupported, &seconds);
            supported = isSupported;
            delay = seconds;
            return hr;
        }

        public unsafe VtpResult SetPowerDownTimeout(uint delay)
        {
            return Slots->SetPowerDownTimeout(Native(), delay);
        }

        public unsafe VtpResult GetHormState(out VHormState state)
        {
            state = new VHormState();
            return Slots->GetHormState(Native(), state.Native());
        }

        public unsafe VtpResult EnableHorm()
        {
            return Slots->EnableHorm(Native());
        }

        public unsafe VtpResult DisableHorm()
        {
            return Slots->DisableHorm(Native());
        }

        public unsafe VtpResult RebootDevice()
        {
            return Slots->RebootDevice(Native());
        }

        /// <summary>Writes the device's log and report bundle to a file at targetFile.</summary>
        public unsafe VtpResult GetLogFiles(string targetFile)
        {
            fixed (char* path = targetFile)
            {
                return Slots->GetLogFiles(Native(), path);
            }
        }

        #endregion

        #region Network adapters

        /// <summary>Reads the adapters; the list is filled before the handler hears 100.</summary>
        public unsafe VtpResult StartGetNetworkAdapterConfiguration(ProgressNotificationHandler handler, out VtpNetworkAdapterList adapters)
        {
            // The list wrapper exists before the call, and the slot receives the address of its
            // mNative field, so the native side writes the adapters into that wrapper rather than
            // into a returned pointer.
            adapters = new VtpNetworkAdapterList();
            VtpControl.IProgressNotificationHandler* progress = NativeInterop.CreateProgressHandler(handler);
            int hr = Slots->StartGetNetworkAdapterConfiguration(Native(), progress, NativeInterop.GetAdapterListAddress(adapters.mNative));
            // The progress handler is released as soon as the slot returns, whatever its status,
            // not when the operation reaches 100.
            NativeInterop.ReleaseProgressHandler(progress);
            return hr;
        }

        /// <summary>Writes an adapter's IP configuration and advanced parameters to the device.</summary>
        public unsafe VtpResult StartSetNetworkAdapterConfiguration(INetworkAdapter adapter, ProgressNotificationHandler handler)
        {
            VtpControl.IProgressNotificationHandler* progress = NativeInterop.CreateProgressHandler(handler);
            int hr = Slots->StartSetNetworkAdapterConfiguration(Native(), adapter.Native(), progress);
            NativeInterop.ReleaseProgressHandler(progress);
            return hr;
        }

        public unsafe VtpResult GetAdapterDnsServer(INetworkAdapter adapter, out uint dnsServer)
        {
            uint address = 0;
            // The DNS server is written into a local and copied out even on failure, which leaves
            // 0 when the slot writes nothing.
            int hr = Slots->GetAdapterDnsServer(Native(), adapter.Native(), &address);
            dnsServer = address;
            return hr;
        }

        public unsafe VtpResult SetAdapterDnsServer(INetworkAdapter adapter, uint dnsServer)
        {
            return Slots->SetAdapterDnsServer(Native(), adapter.Native(), dnsServer);
        }

        #endregion

        #region Applications

        public unsafe VtpResult GetListOfInstalledApplications(out VtpApplicationList applications)
        {
            VtpControl.IVtpApplicationList* list = null;
            int hr = Slots->GetListOfInstalledApplications(Native(), &list);
            // The status and the pointer are checked separately: a list is wrapped whenever the
            // slot wrote a pointer, and a null pointer gives null whatever the status.
            applications = list != null ? new VtpApplicationList(list) : null;
            return hr;
        }

        public unsafe VtpResult GetApplicationById(string applicationId, out IVtpApplication application)
        {
            VtpControl.IVtpApplication* found = null;
            int hr;
            fixed (char* id = applicationId)
            {
                // The id is pinned only for the slot call; the returned pointer is wrapped after
                // the fixed block ends.
                hr = Slots->GetApplicationById(Native(), id, &found);
            }
            application = found != null ? new IVtpApplication(found) : null;
            return hr;
        }

        /// <summary>Installs the application that setupInfo describes; the handler hears the progress.</summary>
        public unsafe VtpResult StartInstallAplication(VtpApplicationSetupInfo setupInfo, ProgressNotificationHandler handler)
        {
            VtpControl.IProgressNotificationHandler* progress = NativeInterop.CreateProgressHandler(handler);
            // Follows the same create, call, release order as the other Start… methods, passing
            // the setup info's native object.
            int hr = Slots->StartInstallApplication(Native(), setupInfo.Native(), progress);
            NativeInterop.ReleaseProgressHandler(progress);
            return hr;
        }

        #endregion

        #region Channel mapping and driver configuration

        public unsafe VtpResult GetVectorDriverConfiguration(out IVectorDriverConfiguration configuration)
        {
            VtpControl.IVectorDriverConfiguration* native = null;
            int hr = Slots->GetVectorDriverConfiguration(Native(), &native);
            // A null pointer gives a null configuration, independent of the status.
            configuration = native != null ? new IVectorDriverConfiguration(native) : null;
            return hr;
        }

        public unsafe VtpResult GetAppChannelAssignments(out VtpAppChannelAssignmentList assignments)
        {
            VtpControl.IAppChannelAssignmentList* list = null;
            int hr = Slots->GetAppChannelAssignments(Native(), &list);
            assignments = list != null ? new VtpAppChannelAssignmentList(list) : null;
            return hr;
        }

        public unsafe VtpResult SetAppChannelAssignment(VAppChannelAssignment assignment)
        {
            return Slots->SetAppChannelAssignment(Native(), assignment.Native());
        }

        public unsafe VtpResult SetMaxNumberApplicationChannel(string applicationName, string busName, uint maxChannels)
        {
            // Both strings stay pinned together for the one slot call; a null string gives a null
            // pointer.
            fixed (char* application = applicationName)
            fixed (char* bus = busName)
            {
                return Slots->SetMaxNumberApplicationChannel(Native(), application, bus, maxChannels);
            }
        }

        public unsafe VtpResult ImportAppChannelAssignments(string assignments)
        {
            fixed (char* text = assignments)
            {
                return Slots->ImportAppChannelAssignments(Native(), text);
            }
        }

        public unsafe VtpResult ExportAppChannelAssignments(out string assignments)
        {
            // Reads back as text the assignments that ImportAppChannelAssignments takes as text.
            return NativeInterop.ReadString(Native(), Slots->ExportAppChannelAssignments, out assignments);
        }

        public unsafe VtpResult DownloadV3HWConfigTools(string targetFolder)
        {
            fixed (char* folder = targetFolder)
            {
                return Slots->DownloadV3HWConfigTools(Native(), folder);
            }
        }

        public unsafe VtpResult GetDriverSyncState(out bool enabled)
        {
            bool state = false;
            // The state is read into a local and copied out, so a failed read leaves false.
            int hr = Slots->GetDriverSyncState(Native(), &state);
            enabled = state;
            return hr;
        }

        public unsafe VtpResult SetDriverSyncState(bool enabled)
        {
            // The slot takes an integer flag, so true is sent as 1 and false as 0.
            return Slots->SetDriverSyncState(Native(), enabled ? 1 : 0);
        }

        #endregion
    }
}
