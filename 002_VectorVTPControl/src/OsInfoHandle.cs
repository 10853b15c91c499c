/*
 * Owns one natively allocated VOsInformation block and exposes its pointer through Native().
 * Dispose() and the finalizer both free it through ReleaseNative.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public class OsInfoHandle : IDisposable
	{
		protected unsafe VtpControl.VOsInformation* mNative;

		public unsafe OsInfoHandle()
		{
			mNative = (VtpControl.VOsInformation*)NativeInterop.AllocNative((uint)sizeof(VtpControl.VOsInformation));
		}

		~OsInfoHandle()
		{
			Dispose(false);
		}

		private unsafe void ReleaseNative()
		{
			NativeInterop.FreeNative(mNative, 129u);
			// After this, Native() returns null, so a pointer obtained before disposal must not be
			// used.
			mNative = null;
		}

		public unsafe VtpControl.VOsInformation* Native()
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
			GC.SuppressFinalize(this);
		}
	}
}
