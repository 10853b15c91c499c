namespace Vector.VTP.Control
{
	public class IObject
	{
		protected unsafe VtpControl.IObject* mObject;

		public unsafe IObject(VtpControl.IObject* obj)
		{
			mObject = obj;
		}

		/// <summary>
		/// Builds a wrapper with no native object, so mObject stays null.
		/// </summary>
		public unsafe IObject()
		{
			mObject = null;
		}

		/// <summary>
		/// Adds a reference to the native object (vtable slot 0).
		/// </summary>
		public virtual unsafe ushort AddRef()
		{
			return mObject == null ? (ushort)0 : mObject->lpVtbl->AddRef(mObject);
		}

		/// <summary>
		/// Drops the wrapper's one reference to the native object (vtable slot 1) and lets go of it.
		/// </summary>
		public virtual unsafe ushort Release()
		{
			ushort remaining = mObject == null ? (ushort)0 : mObject->lpVtbl->Release(mObject);
			mObject = null;
			return remaining;
		}
	}
}
