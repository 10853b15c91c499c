/*
 * Carries a native result code as an exception, which code() returns.
 */
using System;

namespace Vector.VTP.Control
{
	[Serializable]
	public class VtpException : Exception
	{
		private int mHResult;

		public VtpException(int hr)
		{
			mHResult = hr;
		}

		public int code()
		{
			return this.mHResult;
		}
	}
}
