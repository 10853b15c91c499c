/*
 * Holds one natively allocated VHormState block from construction until disposal and exposes it
 * through Native(). Both Dispose() and the finalizer route to ReleaseNative.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public class HormStateHandle : IDisposable
	{
		protected unsafe VtpControl.VHormState* mNative;

		public unsafe HormStateHandle()
		{
			mNative = (VtpControl.VHormState*)NativeInterop.AllocNative((uint)sizeof(VtpControl.VHormState));
		}

		~HormStateHandle()
		{
			Dispose(false);
		}

		private unsafe void ReleaseNative()
		{
			NativeInterop.FreeNative(mNative, 3u);
			// With the field cleared, Native() returns null after disposal, so any pointer taken
			// earlier is stale.
			mNative = null;
		}

		public unsafe VtpControl.VHormState* Native()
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
