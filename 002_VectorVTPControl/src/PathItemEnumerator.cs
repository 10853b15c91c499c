/*
 * Adapts a native path-item enumerator to IEnumerator of VPathItem. MoveNext casts the pointer to
 * an iterator for NativeInterop.MoveNext, and Current fetches the item through ReadCurrent.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
	public partial class PathItemEnumerator : IEnumerator<VPathItem>
	{
		protected unsafe NativePathItemEnumerator* mEnumerator;

		protected Int32 id;

		public virtual VPathItem Current
		{
			// Nothing is stored here, so each Current read calls ReadCurrent anew.
			get { return ReadCurrent(); }
		}

		Object System.Collections.IEnumerator.Current
		{
			get
			{
				return Current;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool MoveNext()
		{
			return NativeInterop.MoveNext((NativePathItemIterator*)mEnumerator);
		}

		/// <summary>
		/// Writes -1 into the 32-bit value four bytes into the native enumerator and touches
		/// nothing else, id included.
		/// </summary>
		public virtual unsafe void Reset()
		{
			*(int*)((byte*)mEnumerator + 4) = -1;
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
