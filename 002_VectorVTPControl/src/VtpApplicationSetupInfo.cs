/*
 * Holds a native IVtpApplicationSetupInfo pointer, exposes it through Native(), and releases it on
 * Dispose.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public partial class VtpApplicationSetupInfo : IDisposable
	{
		protected unsafe VtpControl.IVtpApplicationSetupInfo* mNative;

		private void Destroy()
		{
			ReleaseNative();
		}

		public unsafe VtpControl.IVtpApplicationSetupInfo* Native()
		{
			return mNative;
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both branches end in ReleaseNative; the disposing branch just goes through Destroy
			// first.
			if (disposing)
			{
				Destroy();
			}
			else
			{
				ReleaseNative();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
