/*
 * Presents a caller-supplied native IFileList pointer as an IEnumerable of VFileItem. Each
 * GetEnumerator call builds a new VtpFileItemEnumerator over the same list. Dispose passes cleanup
 * to ReleaseNative whatever the disposing flag is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public partial class FileItemCollection : IEnumerable<VFileItem>, IDisposable
	{
		private unsafe VtpControl.IFileList* mList;

		public unsafe FileItemCollection(VtpControl.IFileList* list)
		{
			mList = list;
		}

		public virtual unsafe IEnumerator<VFileItem> GetEnumerator()
		{
			return new VtpFileItemEnumerator(mList);
		}

		public virtual IEnumerator GetEnumerator2()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Non-generic enumeration runs through GetEnumerator2 to the generic GetEnumerator, so an
		/// override of the latter covers both interfaces.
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
