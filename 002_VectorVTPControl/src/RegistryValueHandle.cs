/*
 * Owns one natively allocated VRegistryValue block and exposes its pointer through Native().
 * Dispose() and the finalizer both free it through ReleaseNative, passing the constant 908.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public class RegistryValueHandle : IDisposable
	{
		protected unsafe VtpControl.VRegistryValue* mNative;

		public unsafe RegistryValueHandle()
		{
			mNative = (VtpControl.VRegistryValue*)NativeInterop.AllocNative((uint)sizeof(VtpControl.VRegistryValue));
		}

		~RegistryValueHandle()
		{
			Dispose(false);
		}

		private unsafe void ReleaseNative()
		{
			NativeInterop.FreeNative(mNative, 908u);
			// Clearing the field makes Native() return null after disposal, so earlier pointers
			// must not be reused.
			mNative = null;
		}

		public unsafe VtpControl.VRegistryValue* Native()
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
