/*
 * Ties a natively allocated adapter-list block to IObject reference counting and frees it once
 * Release reports no references left.
 */
namespace Vector.VTP.Control
{
	public class IIpV4AdapterList : IObject
	{
		private unsafe NativeIpV4AdapterList* mNative;

		public unsafe VtpControl.IIpV4AdapterList** Native()
		{
			return (VtpControl.IIpV4AdapterList**)mNative;
		}
		public override unsafe ushort Release()
		{
			ushort remaining = base.Release();
			// The base Release also returns 0 when it holds no object.
			if (remaining == 0)
			{
				NativeInterop.FreeNative(mNative, 4u);
				mNative = null;
			}
			return remaining;
		}
	}
}
