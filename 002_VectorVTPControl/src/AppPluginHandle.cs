/*
 * Owns one natively allocated VAppPluginInformation block and exposes its raw pointer through
 * Native(). The constructor allocates the block, and both Dispose() and the finalizer free it
 * through ReleaseNative, passing the constant 512.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public class AppPluginHandle : IDisposable
	{
		protected unsafe VtpControl.VAppPluginInformation* mNative;

		public unsafe AppPluginHandle()
		{
			mNative = (VtpControl.VAppPluginInformation*)NativeInterop.AllocNative((uint)sizeof(VtpControl.VAppPluginInformation));
		}

		~AppPluginHandle()
		{
			Dispose(false);
		}

		private unsafe void ReleaseNative()
		{
			NativeInterop.FreeNative(mNative, 512u);
			// Clearing the field makes Native() return null once the object is disposed, so
			// callers must not keep a pointer taken earlier.
			mNative = null;
		}

		public unsafe VtpControl.VAppPluginInformation* Native()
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
