// Blocks that 002 allocates itself and hands to native code or keeps beside a native list.
using System;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
    /// <summary>
    /// Position in a native list: Reset and InvalidateHandle write -1 into Index at byte 4, so Index stays
    /// at byte 4 and the list pointer comes after it (on 32- and 64-bit alike).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct NativeCursor { public int Count; public int Index; public void* List; }

    // The cursors of the eight list families, one shape under the names their callers use.
    public struct NativeFileItemEnumerator { public NativeCursor Cursor; }
    public struct NativeFileItemIterator { public NativeCursor Cursor; }
    public struct NativePathItemEnumerator { public NativeCursor Cursor; }
    public struct NativePathItemIterator { public NativeCursor Cursor; }
    public struct NativeRegistryValueEnumerator { public NativeCursor Cursor; }
    public struct NativeRegistryValueIterator { public NativeCursor Cursor; }
    public struct ProcessEnumeratorHandle { public NativeCursor Cursor; }
    public struct NativeEnumeratorHandle { public NativeCursor Cursor; }
    public struct AppExecutableNativeEnumerator { public NativeCursor Cursor; }
    public struct AppExecutableNativeList { public NativeCursor Cursor; }
    public struct NetworkAdapterNativeEnumerator { public NativeCursor Cursor; }
    public struct NetworkAdapterNativeIterator { public NativeCursor Cursor; }
    public struct ez { public NativeCursor Cursor; }
    public struct fa { public NativeCursor Cursor; }
    public struct fb { public NativeCursor Cursor; }
    public struct fc { public NativeCursor Cursor; }
    public struct fd { public NativeCursor Cursor; }
    public struct fe { public NativeCursor Cursor; }
    public struct jj { public NativeCursor Cursor; }
    public struct jh { public NativeCursor Cursor; }

    /// <summary>Slot that native code fills with the old-API adapter list.</summary>
    public unsafe struct NativeIpV4AdapterList { public VtpControl.IIpV4AdapterList* mNativeList; }

    /// <summary>Slot that native code fills with the adapter list before it reports 100%.</summary>
    public unsafe struct NativeNetworkAdapterList { public VtpControl.INetworkAdapterList* mNativeList; }

    // Callback objects built on the managed side; NativeInterop reads them at the byte offsets its comments give.
    public struct ControlEventHandler { }
    public struct LogNotificationHandler { }
    public struct ChangeNotificationHandler { }
    public struct NativeInstallationProgressHandler { }
    /// <summary>The IProgressNotificationHandler that 002 hands to every Start… call.</summary>
    public unsafe struct NativeProgressNotificationHandler { public void** mVtbl; public ProgressNotificationCallbackRoot mRoot; public ushort mRefCount; }

    // The per-type parts of VtpControl.VConnectionInfo.specialInfo.
    public struct __USB { public uint hwType; public uint hwIndex; }
    public struct __IP { public uint ipV4Address; public ushort port; }
    public unsafe struct __Hostname { public fixed sbyte name[256]; public bool isConfigured; }
}
