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
	}
}
