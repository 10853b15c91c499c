using Vector.VTP.Control;

namespace Vector.VTP.ControlPlugin.Services.Models
{
	/// <summary>
	/// A USB connection to the device. The device is named by the connection's name.
	/// </summary>
	public class UsbConnection : Connection
	{
		public UsbConnection(string name, IUsbConnectionInfo info)
			: base(name, info)
		{
		}

		public override string DeviceName { get { return Name; } }
	}
}
