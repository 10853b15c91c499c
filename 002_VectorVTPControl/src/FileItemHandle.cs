/*
 * Owns one natively allocated VFileItem block and exposes its pointer through Native(). Dispose()
 * and the finalizer both free it through ReleaseNative and clear the field.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public class FileItemHandle : IDisposable
	{
		protected unsafe VtpControl.VFileItem* mNative;

		public unsafe FileItemHandle()
		{
			mNative = (VtpControl.VFileItem*)NativeInterop.AllocNative((uint)sizeof(VtpControl.VFileItem));
		}

		~FileItemHandle()
		{
			Dispose(false);
		}

		private unsafe void ReleaseNative()
		{
			NativeInterop.FreeNative(mNative, 516u);
			mNative = null;
		}

		public unsafe VtpControl.VFileItem* Native()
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
			// Suppressing finalization keeps an explicitly disposed object from running
			// ReleaseNative again.
			GC.SuppressFinalize(this);
		}
	}
}
