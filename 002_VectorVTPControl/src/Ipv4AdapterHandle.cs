/*
 * Allocates one native VIpv4Adapter block on construction and exposes it through Native(). Both
 * Dispose() and the finalizer release it through ReleaseNative.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public class Ipv4AdapterHandle : IDisposable
	{
		protected unsafe VtpControl.VIpv4Adapter* mNative;

		public unsafe Ipv4AdapterHandle()
		{
			mNative = (VtpControl.VIpv4Adapter*)NativeInterop.AllocNative((uint)sizeof(VtpControl.VIpv4Adapter));
		}

		~Ipv4AdapterHandle()
		{
			Dispose(false);
		}

		private unsafe void ReleaseNative()
		{
			NativeInterop.FreeNative(mNative, 276u);
			mNative = null;
		}

		public unsafe VtpControl.VIpv4Adapter* Native()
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
			// An explicit Dispose suppresses the finalizer, so on that path ReleaseNative runs
			// only once.
			GC.SuppressFinalize(this);
		}
	}
}
