/*
 * Gives each managed wrapper one native record of its type parameter. The record is allocated by
 * NativeInterop.AllocNative in a field initializer and returned through FreeNative with the same
 * sizeof(T). Native() hands out the raw pointer so native calls can read or fill the record, and
 * each subclass fixes T to map one wrapper type to one record layout. Dispose frees the block and
 * suppresses finalization, so the finalizer frees it only when Dispose was never called.
 */
using System;

namespace Vector.VTP.Control
{
    /// <summary>
    /// Owns one native record of type T: allocated (zeroed) when the wrapper is constructed and freed once, on Dispose
    /// or by the finalizer.
    /// </summary>
    public unsafe class NativeBlock<T> : IDisposable where T : unmanaged
    {
        /// <summary>
        /// As a field initializer this runs before any constructor body, so derived constructors
        /// can already use mNative.
        /// </summary>
        protected T* mNative = (T*)NativeInterop.AllocNative((uint)sizeof(T));

        ~NativeBlock()
        {
            Dispose(false);
        }

        public T* Native()
        {
            return mNative;
        }

        protected virtual void Dispose(bool disposing)
        {
            NativeInterop.FreeNative(mNative, (uint)sizeof(T));
            // Clearing the field makes Native() return null after disposal instead of a freed
            // address.
            mNative = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class ChannelLogBase : NativeBlock<VtpControl.VFileLoggerConfig> { }
    public class DeviceLogBase : NativeBlock<VtpControl.VDebuggerLoggerConfig> { }
    public class NetworkLogBase : NativeBlock<VtpControl.VFileLoggerConfig> { }
    public class ServiceLogBase : NativeBlock<VtpControl.VFileLoggerConfig> { }
    public class BroadcastDeviceBase : NativeBlock<VtpControl.VBroadcastDevice> { }
    public class ChannelAssignmentBase : NativeBlock<VtpControl.VAppChannelAssignment> { }
    public class __AppExecAutostartConfiguration : NativeBlock<VtpControl.VAppExecAutostartConfiguration> { }
    public class __ConnectionInfo : NativeBlock<VtpControl.VConnectionInfo> { }

    public unsafe class __AppExecInformation : NativeBlock<VtpControl.VAppExecInformation>
    {
        public int FileVersionMajor { get { return mNative->FileVersionMajor; } }
        public int FileVersionMinor { get { return mNative->FileVersionMinor; } }
        public int FileVersionBuild { get { return mNative->FileVersionBuild; } }
        public int FileVersionPatch { get { return mNative->FileVersionPatch; } }
    }

    /// <summary>Configuration of the client's file logger.</summary>
    public class VFileLoggerConfig : ChannelLogConfig { }

    /// <summary>Configuration of the client's debugger logger.</summary>
    public class VDebuggerLoggerConfig : DeviceLogConfig { }
}
