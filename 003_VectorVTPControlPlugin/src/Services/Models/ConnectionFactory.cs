/*
 * Builds Connection objects for TCP, USB and remote core links. Each method creates the matching
 * connection info through ControlAPI, fills it in and wraps it in the connection type for that
 * link. NoConnection is a serializable Connection whose device name is always empty.
 */
using System;
using System.Net;
using VectorLightDrpc.Net;

namespace Vector.VTP.ControlPlugin.Services.Models
{
    [Serializable]
    public class NoConnection : Connection
    {
        public override string DeviceName { get { return ""; } }
    }

    public static class ConnectionFactory
    {
        public static Connection CreateTcpConnection(string name, string ipAddress, uint port)
        {
            Vector.VTP.Control.INetworkConnectionInfo connectionInfo;

            ControlAPI.CreateIPConnectionInfo(out connectionInfo);

            try
            {
                var addr = IPAddress.Parse(ipAddress).GetAddressBytes();
                // The address bytes come in network order and are read as a UInt32 in the
                // machine's byte order.
                connectionInfo.IpV4Address = BitConverter.ToUInt32(addr, 0);
                // The cast keeps only the low 16 bits of port, so values above 65535 wrap instead
                // of failing.
                connectionInfo.Port = (ushort)port;
            }
            catch (Exception)
            {
                // The IP info is released before its variable is overwritten by the hostname info.
                // The port is also set on the hostname path.
                connectionInfo.Release();
                ControlAPI.CreateHostnameConnectionInfo(out connectionInfo);
                connectionInfo.SetHostname(ipAddress);
                connectionInfo.Port = (ushort)port;
            }

            return new TcpConnection(name, connectionInfo);
        }

        public static Connection CreateUsbConnection(string name, uint hwType, uint hwIndex)
        {
            Vector.VTP.Control.IUsbConnectionInfo connectionInfo;

            ControlAPI.CreateUsbConnectionInfo(out connectionInfo);
            connectionInfo.HwType = hwType;
            connectionInfo.HwIndex = hwIndex;

            return new UsbConnection(name, connectionInfo);
        }

        public static Connection CreateRemoteCoreConnection(string name, string serializedRemoteCoreFullConfig, string sessionSuffix = null)
        {
            Vector.VTP.Control.IInternetConnectionInfo connectionInfo;

            ControlAPI.CreateInternetConnectionInfo(out connectionInfo);
            var config = new RemoteCoreFullConfig(serializedRemoteCoreFullConfig);
            if (!string.IsNullOrEmpty(sessionSuffix))
            {
                // The suffix is appended before serializing. Example: identifier "S" with suffix
                // "-2" becomes "S-2". A null or empty suffix leaves the identifier unchanged.
                config.SessionIdentifier += sessionSuffix;
            }
            connectionInfo.SetRemoteCoreFullConfig(config.Serialize());
            return new RemoteCoreConnection(name, connectionInfo);
        }
    }
}
