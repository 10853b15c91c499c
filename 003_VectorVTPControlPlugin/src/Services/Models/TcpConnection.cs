using Vector.VTP.Control;

namespace Vector.VTP.ControlPlugin.Services.Models
{
	/// <summary>
	/// A TCP/IP network connection to the device. The device is named by the connection's name.
	/// </summary>
	public class TcpConnection : Connection
	{
		public TcpConnection(string name, INetworkConnectionInfo info)
			: base(name, info)
		{
		}

		public override string DeviceName { get { return Name; } }
	}
}
