/*
 * Owns one natively allocated VPathItem block and exposes its pointer through Native(). Dispose()
 * and the finalizer both free it through ReleaseNative.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public class PathItemHandle : IDisposable
	{
		protected unsafe VtpControl.VPathItem* mNative;

		public unsafe PathItemHandle()
		{
			mNative = (VtpControl.VPathItem*)NativeInterop.AllocNative((uint)sizeof(VtpControl.VPathItem));
		}

		~PathItemHandle()
		{
			Dispose(false);
		}

		private unsafe void ReleaseNative()
		{
			NativeInterop.FreeNative(mNative, 514u);
			mNative = null;
		}

		public unsafe VtpControl.VPathItem* Native()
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
			// After an explicit Dispose the finalizer no longer runs, so that path frees the block
			// just once.
			GC.SuppressFinalize(this);
		}
	}
}
