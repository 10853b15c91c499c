/*
 * Connects managed code to a native control library. The imports create native objects, return an
 * int status, and hand the object back through a pointer-to-pointer argument. The helpers read and
 * write native structures at fixed byte offsets: time zones, channel configs, log events, GUIDs,
 * versions and SYSTEMTIME values. Managed delegates reach native code as a GCHandle stored in a
 * callback root inside a native handler block. SetCallback must run before any notification, and
 * the handle lives until Release brings the count to zero or Destroy frees it. Native lists are
 * walked with a cursor: NewCursor first, then MoveNext, then GetItem.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal static unsafe class NativeInterop
{
    /// <summary>
    /// Each import returns an int status, which Check treats as failed when negative, and writes
    /// the created object through its double-pointer argument.
    /// </summary>
    [DllImport("VtpControlApi", EntryPoint = "CreateInternetConnectionInfo")]
    public static extern int CreateInternetConnectionInfo(VtpControl.IInternetConnectionInfo** connectionInfo);

    [DllImport("VtpControlApi", EntryPoint = "CreateHostnameConnectionInfo")]
    public static extern int CreateHostnameConnectionInfo(VtpControl.INetworkConnectionInfo** connectionInfo);

    [DllImport("VtpControlApi", EntryPoint = "CreateIPConnectionInfo")]
    public static extern int CreateIPConnectionInfo(VtpControl.INetworkConnectionInfo** connectionInfo);

    [DllImport("VtpControlApi", EntryPoint = "CreateUsbConnectionInfo")]
    public static extern int CreateUsbConnectionInfo(VtpControl.IUsbConnectionInfo** connectionInfo);

    [DllImport("VtpControlApi", EntryPoint = "CreateVtpApplicationSetupInfo")]
    public static extern int CreateVtpApplicationSetupInfo(VtpControl.IVtpApplicationSetupInfo** setupInfo);

    [DllImport("VtpControlApi", EntryPoint = "GetXlHardwareName")]
    public static extern int GetXlHardwareName(Vector.VTP.Control.VHardwareType hardwareType, Vector.VTP.Control.VXlHwType xlHardwareType, sbyte** name);

    [DllImport("VtpControlApi", EntryPoint = "GetClientUpdateToolPath")]
    public static extern int GetClientUpdateToolPath(ushort* path, sbyte* version);

    [DllImport("VtpControlApi", EntryPoint = "IsRemoteCoreSupported")]
    public static extern int IsRemoteCoreSupported(bool* supported);

    [DllImport("VtpControlApi", EntryPoint = "CreateControlServiceConnection")]
    public static extern int CreateControlServiceConnection(VtpControl.IConnectionInfo* connectionInfo, VtpControl.IControlServiceConnection** connection);

    [DllImport("VtpControlApi", EntryPoint = "CreateLogService")]
    public static extern int CreateLogService(VtpControl.IControlServiceConnection* connection, VtpControl.IVtpLogService** logService);

    [DllImport("VtpControlApi", EntryPoint = "SetDebuggerLoggerConfigurationClient")]
    public static extern int SetDebuggerLoggerConfigurationClient(VtpControl.VDebuggerLoggerConfig* config);

    [DllImport("VtpControlApi", EntryPoint = "GetDebuggerLoggerConfigurationClient")]
    public static extern int GetDebuggerLoggerConfigurationClient(VtpControl.VDebuggerLoggerConfig* config);

    [DllImport("VtpControlApi", EntryPoint = "SetFileLoggerConfigurationClient")]
    public static extern int SetFileLoggerConfigurationClient(VtpControl.VFileLoggerConfig* config);

    [DllImport("VtpControlApi", EntryPoint = "GetFileLoggerConfigurationClient")]
    public static extern int GetFileLoggerConfigurationClient(VtpControl.VFileLoggerConfig* config);

    [DllImport("VtpControlApi", EntryPoint = "CreatePrivateClientInterface")]
    public static extern int CreatePrivateClientInterface(VtpControl.IControlServiceConnection* connection, VtpControl.IPrivateClient** client);

    [DllImport("VtpControlApi", EntryPoint = "CreateControlServiceClient")]
    public static extern int CreateControlServiceClient(VtpControl.IControlServiceConnection* connection, VtpControl.IControlServiceClient** client);

    [DllImport("VtpControlApi", EntryPoint = "CreateBroadcastDiscoveryResults")]
    public static extern int CreateBroadcastDiscoveryResults(VtpControl.IBroadcastDiscoveryResults** results);

    [DllImport("VtpControlApi", EntryPoint = "CreateDiscoveryResults")]
    public static extern int CreateDiscoveryResults(VtpControl.IDiscoveryResults** results);

    [DllImport("VtpControlApi", EntryPoint = "GetDiscoveryService")]
    public static extern int GetDiscoveryService(VtpControl.IDiscoveryService** discoveryService);

    /// <summary>
    /// Frees with FreeHGlobal, which pairs with the AllocHGlobal inside AllocNative, so every block
    /// passed here must come from AllocNative or AllocHGlobal.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static void FreeNative(void* pointer, uint size) => Marshal.FreeHGlobal((IntPtr)pointer);

    /// <summary>
    /// Clears the list pointer before the struct is handed out, so it never holds stack garbage;
    /// ReleaseObject treats a null pointer as nothing to release.
    /// </summary>
    internal static Vector.VTP.Control.NativeIpV4AdapterList* InitAdapterList(Vector.VTP.Control.NativeIpV4AdapterList* list)
    {
        list->mNativeList = null;
        return list;
    }

    /// <summary>
    /// Reinterprets the struct's own address as the out slot, so an interface pointer written there
    /// lands in its first pointer-sized bytes; this relies on the list pointer being the first
    /// field.
    /// </summary>
    internal static VtpControl.IIpV4AdapterList** GetAdapterListAddress(Vector.VTP.Control.NativeIpV4AdapterList* list)
    {
        return (VtpControl.IIpV4AdapterList**)list;
    }

    internal static Vector.VTP.Control.NativeNetworkAdapterList* InitAdapterList(Vector.VTP.Control.NativeNetworkAdapterList* list)
    {
        list->mNativeList = null;
        return list;
    }

    internal static VtpControl.INetworkAdapterList** GetAdapterListAddress(Vector.VTP.Control.NativeNetworkAdapterList* list)
    {
        return (VtpControl.INetworkAdapterList**)list;
    }

    /// <summary>
    /// Zeroes the first 16 bytes of the block as four 32-bit ints before the block is passed out.
    /// </summary>
    internal static VtpControl.VVersionInfo* InitVersionInfo(VtpControl.VVersionInfo* info)
    {
        int* fields = (int*)info;
        fields[0] = 0;
        fields[1] = 0;
        fields[2] = 0;
        fields[3] = 0;
        return info;
    }

    /// <summary>
    /// Writes -1 into the 32-bit value at byte offset 4 of the block; the eight overloads below all
    /// use this same offset.
    /// </summary>
    internal static void InvalidateHandle(Vector.VTP.Control.ez* item)
    {
        *(int*)((byte*)item + 4) = -1;
    }

    internal static void InvalidateHandle(Vector.VTP.Control.fa* item)
    {
        *(int*)((byte*)item + 4) = -1;
    }

    internal static void InvalidateHandle(Vector.VTP.Control.fb* item)
    {
        *(int*)((byte*)item + 4) = -1;
    }

    internal static void InvalidateHandle(Vector.VTP.Control.fc* item)
    {
        *(int*)((byte*)item + 4) = -1;
    }

    internal static void InvalidateHandle(Vector.VTP.Control.fd* item)
    {
        *(int*)((byte*)item + 4) = -1;
    }

    internal static void InvalidateHandle(Vector.VTP.Control.fe* item)
    {
        *(int*)((byte*)item + 4) = -1;
    }

    internal static void InvalidateHandle(Vector.VTP.Control.jj* item)
    {
        *(int*)((byte*)item + 4) = -1;
    }

    internal static void InvalidateHandle(Vector.VTP.Control.jh* item)
    {
        *(int*)((byte*)item + 4) = -1;
    }

    /// <summary>
    /// Both helpers return null for a null pointer; otherwise they copy UTF-16 text up to the first
    /// NUL.
    /// </summary>
    internal static string WideToString(char* nativeString)
    {
        return nativeString != null ? new string(nativeString) : null;
    }

    internal static string NativeToString(char* nativeString)
    {
        return nativeString != null ? new string(nativeString) : null;
    }

    // Control event handler: callback root at +4, reference count at +8, 12 bytes in total.
    internal static void OnControlEvent(Vector.VTP.Control.ControlEventHandler* handler, VtpControl.VControlEvent controlEvent)
    {
        // The native event value is cast by number to the managed enum, so a value without a
        // managed name still passes through unchanged.
        GetCallback((ControlEventCallbackRoot*)((byte*)handler + 4)).Invoke((Vector.VTP.Control.ControlEvent)controlEvent);
    }

    /// <summary>
    /// Returns the count before the increment: a count of 1 is stored as 2 and 1 is returned. The
    /// 16-bit count wraps after 65535.
    /// </summary>
    internal static ushort AddRef(Vector.VTP.Control.ControlEventHandler* handler)
    {
        ushort* refCount = (ushort*)((byte*)handler + 8);
        ushort previous = *refCount;
        *refCount = (ushort)(previous + 1);
        return previous;
    }

    /// <summary>
    /// Returns the count after the decrement. At zero it frees the delegate handle first and then
    /// the 12-byte block, so the handler must not be touched after a zero result.
    /// </summary>
    internal static ushort Release(Vector.VTP.Control.ControlEventHandler* handler)
    {
        ushort* refCount = (ushort*)((byte*)handler + 8);
        ushort remaining = (ushort)(*refCount - 1);
        *refCount = remaining;
        if (remaining == 0)
        {
            FreeCallback((ControlEventCallbackRoot*)((byte*)handler + 4));
            FreeNative(handler, 12u);
            return 0;
        }
        return remaining;
    }

    /// <summary>
    /// Frees only the delegate handle and zeroes the root; the native block stays allocated. A
    /// later OnControlEvent would pass a zero handle to GCHandle.FromIntPtr, which throws.
    /// </summary>
    internal static void Destroy(Vector.VTP.Control.ControlEventHandler* handler)
    {
        FreeCallback((ControlEventCallbackRoot*)((byte*)handler + 4));
    }

    [SecuritySafeCritical]
    internal static Action<Vector.VTP.Control.ControlEvent> GetCallback(ControlEventCallbackRoot* root)
    {
        // The root holds the IntPtr form of the GCHandle written by SetCallback; Target is the
        // delegate that the handle keeps alive.
        GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
        return (Action<Vector.VTP.Control.ControlEvent>)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeCallback(ControlEventCallbackRoot* root)
    {
        // Zeroing the slot after Free keeps the released handle value from being read again.
        GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
        handle.Free();
        *(IntPtr*)root = IntPtr.Zero;
    }

    /// <summary>
    /// Allocates a normal, unpinned GCHandle so the delegate stays reachable while only native
    /// memory refers to it. Each call needs exactly one matching FreeCallback, or the delegate is
    /// never collected. Returns root so the call can be chained.
    /// </summary>
    internal static ControlEventCallbackRoot* SetCallback(ControlEventCallbackRoot* root, Action<Vector.VTP.Control.ControlEvent> callback)
    {
        *(IntPtr*)root = GCHandle.ToIntPtr(GCHandle.Alloc(callback));
        return root;
    }

    /// <summary>
    /// SYSTEMTIME words: 0 year, 1 month, 2 weekday, 3 day, 4–7 time. A zero year means a floating
    /// rule with word 3 as the week. For example, month 3, weekday 0, week 5 at 02:00 means the
    /// last Sunday of March at 02:00.
    /// </summary>
    internal static TimeZoneInfo.TransitionTime GetTransitionTime(_TIME_ZONE_INFORMATION* zone, bool readStartDate)
    {
        // The daylight date starts at byte 152, the standard date at byte 68; both are SYSTEMTIME.
        ushort* date = (ushort*)((byte*)zone + (readStartDate ? 152 : 68));
        // The date part is fixed at 1 January of year 1 because TransitionTime takes only the time
        // of day from this value.
        DateTime timeOfDay = new DateTime(1, 1, 1, date[4], date[5], date[6], date[7]);
        if (date[0] == 0)
        {
            return TimeZoneInfo.TransitionTime.CreateFloatingDateRule(timeOfDay, date[1], date[3], (DayOfWeek)date[2]);
        }
        return TimeZoneInfo.TransitionTime.CreateFixedDateRule(timeOfDay, date[1], date[3]);
    }

    /// <summary>
    /// Maps a native TIME_ZONE_INFORMATION. An empty standard name gives Utc. Otherwise it looks
    /// for a system zone with the same base offset whose StandardName, then whose Id, equals that
    /// name. If neither matches, it builds a custom zone from the bias and any daylight rule.
    /// </summary>
    internal static TimeZoneInfo ToTimeZoneInfo(_TIME_ZONE_INFORMATION* zone)
    {
        byte* data = (byte*)zone;
        string standardName = new string((char*)(data + 4));
        if (string.IsNullOrEmpty(standardName))
        {
            return TimeZoneInfo.Utc;
        }

        // Bias is the number of minutes added to local time to get UTC, so its sign is the
        // opposite of BaseUtcOffset. UTC+1 stores -60, and 60 * -1 = -60 matches.
        int bias = *(int*)data;
        IEnumerable<TimeZoneInfo> systemZones = TimeZoneInfo.GetSystemTimeZones();
        foreach (TimeZoneInfo candidate in systemZones)
        {
            if (candidate.StandardName == standardName && (double)bias == candidate.BaseUtcOffset.TotalMinutes * -1d)
            {
                return candidate;
            }
        }
        // The second pass accepts native names that are zone Ids rather than display standard
        // names.
        foreach (TimeZoneInfo candidate in systemZones)
        {
            if (candidate.Id == standardName && (double)bias == candidate.BaseUtcOffset.TotalMinutes * -1d)
            {
                return candidate;
            }
        }

        // Negating the bias gives the base offset: a bias of -60 becomes +01:00.
        TimeSpan baseOffset = new TimeSpan(0, -bias, 0);
        // Byte 70 is the month word of the standard date; a zero month means no daylight
        // transition, so the zone gets no adjustment rule.
        if (*(ushort*)(data + 70) != 0)
        {
            TimeZoneInfo.AdjustmentRule rule;
            try
            {
                DateTime start = DateTime.MinValue;
                DateTime end = DateTime.MaxValue;
                TimeZoneInfo.TransitionTime daylightStart = GetTransitionTime(zone, true);
                TimeZoneInfo.TransitionTime daylightEnd = GetTransitionTime(zone, false);
                // DaylightBias sits at byte 168, and the delta is its negation: -60 becomes a
                // one-hour daylight shift.
                TimeSpan daylightDelta = new TimeSpan(0, -*(int*)(data + 168), 0);
                // The rule covers every date because the native struct carries a single rule with
                // no year range.
                rule = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(start.Date, end.Date, daylightDelta, daylightStart, daylightEnd);
            }
            catch (Exception)
            {
                // Any exception while building the transitions or the rule, such as from an
                // out-of-range field, yields a zone with only the base offset instead of
                // propagating.
                return TimeZoneInfo.CreateCustomTimeZone(standardName, baseOffset, standardName, standardName);
            }
            // DaylightName starts at byte 88, after the standard date and StandardBias.
            string daylightName = new string((char*)(data + 88));
            return TimeZoneInfo.CreateCustomTimeZone(standardName, baseOffset, standardName, standardName, daylightName, new TimeZoneInfo.AdjustmentRule[] { rule });
        }
        return TimeZoneInfo.CreateCustomTimeZone(standardName, baseOffset, standardName, standardName);
    }

    // Change notification handler: callback root at +4.
    internal static void Notify(Vector.VTP.Control.ChangeNotificationHandler* handler)
    {
        // Throws if Destroy has already zeroed the root, because FromIntPtr receives a zero
        // handle.
        GetCallback((ChangeCallbackRoot*)((byte*)handler + 4)).Invoke();
    }

    /// <summary>
    /// Frees the delegate handle only; the handler block itself is not freed here.
    /// </summary>
    internal static void Destroy(Vector.VTP.Control.ChangeNotificationHandler* handler)
    {
        FreeCallback((ChangeCallbackRoot*)((byte*)handler + 4));
    }

    [SecuritySafeCritical]
    internal static Action GetCallback(ChangeCallbackRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
        return (Action)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeCallback(ChangeCallbackRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
        handle.Free();
        *(IntPtr*)root = IntPtr.Zero;
    }

    internal static ChangeCallbackRoot* SetCallback(ChangeCallbackRoot* root, Action callback)
    {
        *(IntPtr*)root = GCHandle.ToIntPtr(GCHandle.Alloc(callback));
        return root;
    }

    /// <summary>
    /// Copies selected fields at fixed offsets; bytes 20–23, 40–47 and 68–95 are not read. trxName
    /// is read from byte 100 as 8-bit text ending at the first NUL.
    /// </summary>
    internal static Vector.VTP.Control.ChannelDrvStruct ToChannelDrvStruct(s_xl_channel_drv_config_int* config)
    {
        byte* data = (byte*)config;
        Vector.VTP.Control.ChannelDrvStruct channel = new Vector.VTP.Control.ChannelDrvStruct();
        channel.hwChannel = *(uint*)data;
        channel.channelIndex = *(uint*)(data + 4);
        channel.deviceIndex = *(uint*)(data + 8);
        channel.remoteChannelIndex = *(uint*)(data + 12);
        channel.interfaceVersion = *(uint*)(data + 16);
        channel.channelCapabilities = *(ulong*)(data + 24);
        channel.channelCapabilities2 = *(ulong*)(data + 32);
        channel.channelBusActiveCapabilities = *(ulong*)(data + 48);
        channel.connectedBusType = *(ulong*)(data + 56);
        channel.busType = *(uint*)(data + 64);
        channel.currentlyAvailableTimestamps = *(uint*)(data + 96);
        channel.trxName = new string((sbyte*)(data + 100));
        channel.trxType = *(uint*)(data + 148);
        return channel;
    }

    /// <summary>
    /// Zero and values that are already negative as int return unchanged. Other values keep their
    /// low 16 bits, tagged with 0x8007 in the high word: 5 becomes 0x80070005.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x)
    {
        if ((int)x <= 0)
        {
            return (int)x;
        }
        return (int)((x & 0xFFFFu) | 0x80070000u);
    }

    // Installation progress handler: reference count at +20.
    internal static ushort AddRef(Vector.VTP.Control.NativeInstallationProgressHandler* handler)
    {
        // This handler keeps its count at byte 20. Like the other AddRef overloads, it returns the
        // value before the increment.
        ushort* refCount = (ushort*)((byte*)handler + 20);
        ushort previous = *refCount;
        *refCount = (ushort)(previous + 1);
        return previous;
    }

    [SecuritySafeCritical]
    internal static Vector.VTP.Control.ProgressUpdateDelegate GetCallback(ProgressUpdateCallbackRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
        return (Vector.VTP.Control.ProgressUpdateDelegate)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeCallback(ProgressUpdateCallbackRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
        handle.Free();
        *(IntPtr*)root = IntPtr.Zero;
    }

    internal static ProgressUpdateCallbackRoot* SetCallback(ProgressUpdateCallbackRoot* root, Vector.VTP.Control.ProgressUpdateDelegate callback)
    {
        *(IntPtr*)root = GCHandle.ToIntPtr(GCHandle.Alloc(callback));
        return root;
    }

    /// <summary>
    /// CreateProgressHandler fills this root and OnProgress reads it on every progress call.
    /// </summary>
    [SecuritySafeCritical]
    internal static Vector.VTP.Control.ProgressNotificationHandler GetCallback(ProgressNotificationCallbackRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
        return (Vector.VTP.Control.ProgressNotificationHandler)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeCallback(ProgressNotificationCallbackRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
        handle.Free();
        *(IntPtr*)root = IntPtr.Zero;
    }

    internal static ProgressNotificationCallbackRoot* SetCallback(ProgressNotificationCallbackRoot* root, Vector.VTP.Control.ProgressNotificationHandler callback)
    {
        *(IntPtr*)root = GCHandle.ToIntPtr(GCHandle.Alloc(callback));
        return root;
    }

    // Log notification handler: callback root at +4, reference count at +8, 12 bytes in total.
    internal static void OnLogEvent(Vector.VTP.Control.LogNotificationHandler* handler, VtpControl.VLogEvent* nativeEvent)
    {
        byte* data = (byte*)nativeEvent;
        Vector.VTP.Control.LogEvent logEvent = new Vector.VTP.Control.LogEvent();
        // Domain at 0, level at 4, timestamp at 8, component text at 16, thread id at 80, function
        // text at 84 and message text at 212; each text is read up to its first NUL.
        logEvent.mDomain = (Vector.VTP.Control.DomainName)(*(int*)data);
        logEvent.mLevel = (Vector.VTP.Control.LogLevel)(*(int*)(data + 4));
        logEvent.mTimestamp = *(ulong*)(data + 8);
        logEvent.mComponent = new string((sbyte*)(data + 16));
        logEvent.mTID = *(uint*)(data + 80);
        logEvent.mFunction = new string((sbyte*)(data + 84));
        logEvent.mMessage = new string((sbyte*)(data + 212));
        // The delegate runs inside this call, on whichever thread invoked the handler.
        GetCallback((LogEventCallbackRoot*)((byte*)handler + 4)).Invoke(logEvent);
    }

    internal static ushort AddRef(Vector.VTP.Control.LogNotificationHandler* handler)
    {
        ushort* refCount = (ushort*)((byte*)handler + 8);
        ushort previous = *refCount;
        *refCount = (ushort)(previous + 1);
        return previous;
    }

    /// <summary>
    /// Same rule as the control event handler: zero frees the handle and then the 12-byte block.
    /// </summary>
    internal static ushort Release(Vector.VTP.Control.LogNotificationHandler* handler)
    {
        ushort* refCount = (ushort*)((byte*)handler + 8);
        ushort remaining = (ushort)(*refCount - 1);
        *refCount = remaining;
        if (remaining == 0)
        {
            FreeCallback((LogEventCallbackRoot*)((byte*)handler + 4));
            FreeNative(handler, 12u);
            return 0;
        }
        return remaining;
    }

    /// <summary>
    /// Frees the handle only, so a later OnLogEvent on this block would throw in GetCallback.
    /// </summary>
    internal static void Destroy(Vector.VTP.Control.LogNotificationHandler* handler)
    {
        FreeCallback((LogEventCallbackRoot*)((byte*)handler + 4));
    }

    [SecuritySafeCritical]
    internal static Action<Vector.VTP.Control.LogEvent> GetCallback(LogEventCallbackRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
        return (Action<Vector.VTP.Control.LogEvent>)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeCallback(LogEventCallbackRoot* root)
    {
        GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)root);
        handle.Free();
        *(IntPtr*)root = IntPtr.Zero;
    }

    internal static LogEventCallbackRoot* SetCallback(LogEventCallbackRoot* root, Action<Vector.VTP.Control.LogEvent> callback)
    {
        *(IntPtr*)root = GCHandle.ToIntPtr(GCHandle.Alloc(callback));
        return root;
    }

    // Progress notification handler: callback root at +8, reference count at +12, 16 bytes in total.
    internal static ushort AddRef(Vector.VTP.Control.NativeProgressNotificationHandler* handler)
    {
        // Uses named fields rather than offsets. The native side reaches this method through
        // sProgressAddRef, which holds sProgressLock.
        ushort* refCount = &handler->mRefCount;
        ushort previous = *refCount;
        *refCount = (ushort)(previous + 1);
        return previous;
    }

    internal static ushort Release(Vector.VTP.Control.NativeProgressNotificationHandler* handler)
    {
        ushort* refCount = &handler->mRefCount;
        ushort remaining = (ushort)(*refCount - 1);
        *refCount = remaining;
        if (remaining == 0)
        {
            // The handle is freed before the block because mRoot lives inside the block.
            FreeCallback(&handler->mRoot);
            FreeNative(handler, 16u);
            return 0;
        }
        return remaining;
    }

    internal static void Destroy(Vector.VTP.Control.NativeProgressNotificationHandler* handler)
    {
        FreeCallback(&handler->mRoot);
    }

    [SecuritySafeCritical]
    internal static Guid ToGuid(_GUID* guid)
    {
        byte* data = (byte*)guid;
        // Reads Data1 (4 bytes), Data2 and Data3 (2 bytes each) and eight single bytes, in the
        // order the Guid constructor takes them.
        return new Guid(*(uint*)data, *(ushort*)(data + 4), *(ushort*)(data + 6), data[8], data[9], data[10], data[11], data[12], data[13], data[14], data[15]);
    }

    #region Helpers of the wrappers (allocation, lists, strings, records, progress handler)

    /// <summary>Throws a VtpException for a failed native call (where a constructor cannot return its result).</summary>
    internal static void Check(int hr)
    {
        // Only negative values throw; zero and positive status codes pass.
        if (hr < 0)
        {
            throw new Vector.VTP.Control.VtpException(hr);
        }
    }

    /// <summary>Allocates a zeroed block; FreeNative frees it.</summary>
    internal static void* AllocNative(uint size)
    {
        // Zero-filling means every field of a new block starts as 0 or null, which
        // CreateProgressHandler and NewCursor depend on.
        byte* block = (byte*)Marshal.AllocHGlobal((int)size);
        for (uint i = 0; i < size; i++)
        {
            block[i] = 0;
        }
        return block;
    }

    /// <summary>Builds a cursor before the first item of a native list (any of the eight cursor names).</summary>
    internal static T* NewCursor<T>(void* list) where T : unmanaged
    {
        // The cursor comes from AllocNative, so FreeNative is its matching free.
        Vector.VTP.Control.NativeCursor* cursor = (Vector.VTP.Control.NativeCursor*)AllocNative((uint)sizeof(Vector.VTP.Control.NativeCursor));
        uint count = 0;
        // A null list leaves the count at 0, so the first MoveNext returns false.
        if (list != null)
        {
            ((VtpControl.IList*)list)->lpVtbl->GetCount((VtpControl.IList*)list, &count);
        }
        cursor->Count = (int)count;
        // Starting at -1 lets the first MoveNext land on item 0.
        cursor->Index = -1;
        cursor->List = list;
        return (T*)cursor;
    }

    /// <summary>Advances a cursor; false past the last item.</summary>
    internal static bool MoveNext<T>(T* cursor) where T : unmanaged
    {
        Vector.VTP.Control.NativeCursor* c = (Vector.VTP.Control.NativeCursor*)cursor;
        // With a count of 2, the index goes -1 to 0 (true), then 1 (true), then 2 (false). After
        // that the first test fails, so the index stays at 2 and never grows.
        return c->Index < c->Count && ++c->Index < c->Count;
    }

    /// <summary>Copies the item under the cursor into a record block, or writes its object pointer there.</summary>
    internal static int GetItem<T>(T* cursor, void* item) where T : unmanaged
    {
        Vector.VTP.Control.NativeCursor* c = (Vector.VTP.Control.NativeCursor*)cursor;
        VtpControl.IList* list = (VtpControl.IList*)c->List;
        // A null list returns a fixed negative code without calling native code. Call this only
        // after MoveNext returns true, so the index is within 0..Count-1.
        return list == null ? unchecked((int)0x80004003) : list->lpVtbl->GetItem(list, (uint)c->Index, item);
    }

    /// <summary>Releases a native object the wrapper holds (slot 1); null is ignored.</summary>
    internal static ushort ReleaseObject(void* nativeObject)
    {
        // Returns whatever the native Release returns; a null pointer returns 0 without a call.
        return nativeObject == null ? (ushort)0 : ((VtpControl.IObject*)nativeObject)->lpVtbl->Release((VtpControl.IObject*)nativeObject);
    }

    internal static void strcpy_s(sbyte* destination, uint size, sbyte* source)
    {
        uint i = 0;
        // Copies at most size-1 bytes and always writes a NUL: "hello" with size 4 becomes "hel".
        // A null source writes an empty string.
        for (; source != null && i + 1 < size && source[i] != 0; i++)
        {
            destination[i] = source[i];
        }
        destination[i] = 0;
    }

    /// <summary>Writes a string as UTF-16 into a fixed field of capacity characters (NUL included); null writes "".</summary>
    internal static void CopyWide(char* destination, int capacity, string value)
    {
        // A 32-character field holds at most 31 characters plus the NUL; longer strings are cut
        // off.
        int length = value == null ? 0 : Math.Min(value.Length, capacity - 1);
        for (int i = 0; i < length; i++)
        {
            destination[i] = value[i];
        }
        destination[length] = '\0';
    }

    /// <summary>Writes a string as ANSI into a fixed field of capacity bytes (NUL included).</summary>
    internal static void CopyAnsi(sbyte* destination, int capacity, string value)
    {
        // A null value gives a zero pointer, which strcpy_s turns into an empty string;
        // FreeHGlobal accepts the zero pointer.
        IntPtr ansi = Marshal.StringToHGlobalAnsi(value);
        strcpy_s(destination, (uint)capacity, (sbyte*)ansi);
        Marshal.FreeHGlobal(ansi);
    }

    /// <summary>Reads a string that a slot writes into a caller buffer (buffer, length); grows the buffer once when asked to.</summary>
    internal static int ReadString<T>(T* self, delegate* unmanaged[Cdecl]<T*, char*, uint*, int> slot, out string value) where T : unmanaged
    {
        // length goes in as the capacity in characters; the slot writes the length it needs back
        // into it.
        uint length = 256;
        char* small = stackalloc char[256];
        int hr = slot(self, small, &length);
        // Only this one result triggers a retry, which uses a heap array of the length the slot
        // reported. A second failure is returned as it stands, with a null value.
        if (hr == unchecked((int)0x8007007A))
        {
            // fixed pins the array for the duration of the native call.
            fixed (char* large = new char[length])
            {
                hr = slot(self, large, &length);
                value = hr >= 0 ? new string(large) : null;
            }
            return hr;
        }
        // On success, text is read up to the first NUL; on failure the value is null.
        value = hr >= 0 ? new string(small) : null;
        return hr;
    }

    internal static Version ToVersion(VtpControl.VVersionInfo* info)
    {
        return new Version(info->Major, info->Minor, info->Build, info->Patch);
    }

    internal static VtpControl.VVersionInfo FromVersion(Version version)
    {
        return new VtpControl.VVersionInfo { Major = version.Major, Minor = version.Minor, Build = Math.Max(version.Build, 0), Patch = Math.Max(version.Revision, 0) };
    }

    internal static DateTime ToDateTime(_SYSTEMTIME* time)
    {
        // Native times are read as UTC. Out-of-range fields, such as a zero month, make the
        // DateTime constructor throw.
        return new DateTime(time->wYear, time->wMonth, time->wDay, time->wHour, time->wMinute, time->wSecond, time->wMilliseconds, DateTimeKind.Utc);
    }

    internal static _SYSTEMTIME ToSystemTime(DateTime time)
    {
        // Local and Unspecified values are converted to UTC first. DayOfWeek counts from 0 for
        // Sunday, the same as SYSTEMTIME.
        time = time.ToUniversalTime();
        return new _SYSTEMTIME { wYear = (ushort)time.Year, wMonth = (ushort)time.Month, wDayOfWeek = (ushort)time.DayOfWeek, wDay = (ushort)time.Day,
            wHour = (ushort)time.Hour, wMinute = (ushort)time.Minute, wSecond = (ushort)time.Second, wMilliseconds = (ushort)time.Millisecond };
    }

    /// <summary>The counterpart of ToTimeZoneInfo: bias, names and the daylight rule in force now.</summary>
    internal static void FromTimeZoneInfo(TimeZoneInfo zone, _TIME_ZONE_INFORMATION* info)
    {
        // The sign is flipped, as in ToTimeZoneInfo: UTC+1 becomes -60.
        info->Bias = -(int)zone.BaseUtcOffset.TotalMinutes;
        CopyWide(info->StandardName, 32, zone.StandardName);
        CopyWide(info->DaylightName, 32, zone.DaylightName);
        DateTime now = DateTime.UtcNow;
        // Only rules covering the current UTC time are written, and when several match the last
        // one wins. With no match the daylight fields keep their old values; StandardBias is never
        // written.
        foreach (TimeZoneInfo.AdjustmentRule rule in zone.GetAdjustmentRules())
        {
            if (zone.SupportsDaylightSavingTime && rule.DateStart <= now && now <= rule.DateEnd)
            {
                info->DaylightBias = -(int)rule.DaylightDelta.TotalMinutes;
                info->DaylightDate = ToSystemTime(rule.DaylightTransitionStart);
                info->StandardDate = ToSystemTime(rule.DaylightTransitionEnd);
            }
        }
    }

    private static _SYSTEMTIME ToSystemTime(TimeZoneInfo.TransitionTime transition)
    {
        DateTime time = transition.TimeOfDay;
        // This is the inverse of GetTransitionTime: wYear 1 marks a fixed rule and 0 a floating
        // one, and wDay carries the day or the week.
        return new _SYSTEMTIME { wYear = transition.IsFixedDateRule ? (ushort)1 : (ushort)0, wMonth = (ushort)transition.Month,
            wDayOfWeek = (ushort)transition.DayOfWeek, wDay = (ushort)(transition.IsFixedDateRule ? transition.Day : transition.Week),
            wHour = (ushort)time.Hour, wMinute = (ushort)time.Minute, wSecond = (ushort)time.Second, wMilliseconds = (ushort)time.Millisecond };
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate ushort ProgressHandlerCount(Vector.VTP.Control.NativeProgressNotificationHandler* handler);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int ProgressHandlerNotify(Vector.VTP.Control.NativeProgressNotificationHandler* handler, ushort progress, int status);

    /// <summary>
    /// Native code holds only function pointers, so the delegates must stay in static fields to
    /// stay alive. Field initializers run in text order, so sProgressVtbl must come after the three
    /// delegates or it would read nulls.
    /// </summary>
    private static readonly object sProgressLock = new object();
    /// <summary>
    /// The lock serializes count changes that arrive from different native threads; OnProgress runs
    /// without it.
    /// </summary>
    private static readonly ProgressHandlerCount sProgressAddRef = handler => { lock (sProgressLock) { return AddRef(handler); } };
    private static readonly ProgressHandlerCount sProgressRelease = handler => { lock (sProgressLock) { return Release(handler); } };
    private static readonly ProgressHandlerNotify sProgressNotify = OnProgress;
    private static readonly void** sProgressVtbl = NewProgressVtbl();

    private static void** NewProgressVtbl()
    {
        // One three-slot table, in the order AddRef, Release, notify, is shared by every handler
        // and is never freed.
        void** vtbl = (void**)AllocNative((uint)(3 * sizeof(void*)));
        vtbl[0] = (void*)Marshal.GetFunctionPointerForDelegate(sProgressAddRef);
        vtbl[1] = (void*)Marshal.GetFunctionPointerForDelegate(sProgressRelease);
        vtbl[2] = (void*)Marshal.GetFunctionPointerForDelegate(sProgressNotify);
        return vtbl;
    }

    private static int OnProgress(Vector.VTP.Control.NativeProgressNotificationHandler* handler, ushort progress, int status)
    {
        Vector.VTP.Control.VtpResult result = GetCallback(&handler->mRoot).Invoke(progress, new Vector.VTP.Control.VtpResult(status));
        // If the callback returns null, the incoming status is passed back unchanged; otherwise
        // the result's int value is returned.
        return result != null ? (int)result : status;
    }

    /// <summary>
    /// Builds the IProgressNotificationHandler that a Start… call receives; it holds one reference for the caller, who
    /// releases it once the native call has taken its own.
    /// </summary>
    internal static VtpControl.IProgressNotificationHandler* CreateProgressHandler(Vector.VTP.Control.ProgressNotificationHandler callback)
    {
        Vector.VTP.Control.NativeProgressNotificationHandler* handler = (Vector.VTP.Control.NativeProgressNotificationHandler*)AllocNative((uint)sizeof(Vector.VTP.Control.NativeProgressNotificationHandler));
        handler->mVtbl = sProgressVtbl;
        // A null callback is replaced by one that returns the status unchanged, so OnProgress
        // never finds an empty root.
        SetCallback(&handler->mRoot, callback ?? ((progress, status) => status));
        // Example: the caller holds 1, the native call's AddRef makes it 2, and
        // ReleaseProgressHandler brings it back to 1. The native side's final Release reaches 0
        // and frees the handle and the block.
        handler->mRefCount = 1;
        return (VtpControl.IProgressNotificationHandler*)handler;
    }

    /// <summary>Drops the caller's reference of a handler from CreateProgressHandler.</summary>
    internal static void ReleaseProgressHandler(VtpControl.IProgressNotificationHandler* handler)
    {
        // Goes through the locked delegate, so this release is serialized with the native AddRef
        // and Release calls.
        sProgressRelease((Vector.VTP.Control.NativeProgressNotificationHandler*)handler);
    }

    #endregion
}
