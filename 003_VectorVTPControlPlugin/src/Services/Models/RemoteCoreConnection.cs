using Vector.VTP.Control;

namespace Vector.VTP.ControlPlugin.Services.Models
{
	/// <summary>
	/// A remote-core (internet) connection to the device. The device is named by the connection's name.
	/// </summary>
	public class RemoteCoreConnection : Connection
	{
		public RemoteCoreConnection(string name, IInternetConnectionInfo info)
			: base(name, info)
		{
		}

		public override string DeviceName { get { return Name; } }
	}
}
