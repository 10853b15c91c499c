/*
 * Owns one natively allocated VImageInformation block and hands its pointer out through Native().
 * Dispose() and the finalizer both free it through ReleaseNative.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public class ImageInfoHandle : IDisposable
	{
		protected unsafe VtpControl.VImageInformation* mNative;

		public unsafe ImageInfoHandle()
		{
			mNative = (VtpControl.VImageInformation*)NativeInterop.AllocNative((uint)sizeof(VtpControl.VImageInformation));
		}

		~ImageInfoHandle()
		{
			Dispose(false);
		}

		private unsafe void ReleaseNative()
		{
			NativeInterop.FreeNative(mNative, 257u);
			// Clearing the field means Native() yields null after disposal, so callers must not
			// hold pointers past Dispose.
			mNative = null;
		}

		public unsafe VtpControl.VImageInformation* Native()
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
