/*
 * Presents a caller-supplied native IProcessInformationList pointer as an IEnumerable of
 * VAppProcessInformation. Each GetEnumerator call builds a new VtpProcessInformationEnumerator
 * over the same list. Dispose hands cleanup to ReleaseNative regardless of the disposing flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public partial class ProcessInformationCollection : IEnumerable<VAppProcessInformation>, IDisposable
	{
		private unsafe VtpControl.IProcessInformationList* mList;

		public unsafe ProcessInformationCollection(VtpControl.IProcessInformationList* list)
		{
			mList = list;
		}

		public virtual unsafe IEnumerator<VAppProcessInformation> GetEnumerator()
		{
			return new VtpProcessInformationEnumerator(mList);
		}

		public virtual IEnumerator GetEnumerator2()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Non-generic callers reach the generic GetEnumerator through GetEnumerator2, so
		/// overriding the generic method changes what both interfaces return.
		/// </summary>
		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator2();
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
