/*
 * Owns one natively allocated VDiskSpaceInfo block for the life of the object and hands out its
 * pointer through Native(). Dispose() and the finalizer both free it through ReleaseNative.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public class DiskSpaceHandle : IDisposable
	{
		protected unsafe VtpControl.VDiskSpaceInfo* mNative;

		public unsafe DiskSpaceHandle()
		{
			mNative = (VtpControl.VDiskSpaceInfo*)NativeInterop.AllocNative((uint)sizeof(VtpControl.VDiskSpaceInfo));
		}

		~DiskSpaceHandle()
		{
			Dispose(false);
		}

		private unsafe void ReleaseNative()
		{
			NativeInterop.FreeNative(mNative, 32u);
			mNative = null;
		}

		public unsafe VtpControl.VDiskSpaceInfo* Native()
		{
			return mNative;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			ReleaseNative();
		}

		public void Dispose()
		{
			Dispose(true);
			// After an explicit Dispose the finalizer is suppressed, so that path frees the block
			// only once.
			GC.SuppressFinalize(this);
		}
	}
}
