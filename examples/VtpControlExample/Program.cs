/*
 * Runs once from start to end. It reads up to three arguments, opens a control-service connection
 * and a client on it, and prints the device's name, description, hardware, versions, image,
 * operating system, disk space, clock, network adapters and installed applications. If a third
 * argument is given, it writes that as the device description and reads it back. It then releases
 * the client and the connection. It ends with exit code 1 when the connection or the client cannot
 * be created, and 0 otherwise.
 */
using System;
using System.Net;
using System.Threading;
using Vector.VTP;
using Vector.VTP.Control;

namespace VtpControlExample
{
    /// <summary>
    /// Connects to the device at a host and port (default 127.0.0.1), prints what it holds, then sets the description
    /// given and reads it back. Usage: VtpControlExample.exe [host] [port] [description]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string host = args.Length > 0 ? args[0] : "127.0.0.1";
            // A port of 0 stands for "not given". ushort.Parse throws on text that is not a number
            // or that is above 65535.
            ushort port = args.Length > 1 ? ushort.Parse(args[1]) : (ushort)0;
            string description = args.Length > 2 ? args[2] : null;

            INetworkConnectionInfo info = new INetworkConnectionInfo(host);
            // Only a given port replaces the port the connection info already holds.
            if (port != 0)
            {
                info.Port = port;
            }
            IControlServiceConnection connection;
            IControlServiceClient client;
            VtpResult result = ControlAPI.CreateControlServiceConnection(info, out connection);
            // Evaluation stops at the first failing test, so the client is created only for a
            // connection that succeeded and reports being connected. The assignment inside the
            // condition keeps the client call's result for the message below.
            if (!result.Succeeded || !connection.IsConnected() || !(result = ControlAPI.CreateControlServiceClient(ref connection, out client)).Succeeded)
            {
                // The X8 format prints the HRESULT as eight hex digits, with a negative value
                // shown as its 32-bit pattern.
                Console.Error.WriteLine("Cannot connect to {0}: 0x{1:X8}", host, result.HRESULT);
                return 1;
            }

            string text;
            uint serial, article;
            VHardwareType hardware;
            Version library, driver;
            client.GetHostName(out text);
            Console.WriteLine("Host name:    {0}", text);
            client.GetDeviceDescription(out text);
            Console.WriteLine("Description:  {0}", text);
            client.GetHardwareInformation(out serial, out article, out hardware);
            Console.WriteLine("Hardware:     {0}, serial {1}, article {2}", hardware, serial, article);
            client.GetVtpVersionInformation(out library, out driver);
            Console.WriteLine("Versions:     library {0}, driver {1}", library, driver);

            VImageInformation image;
            VOsInformation os;
            VDiskSpaceInfo disk;
            client.GetImageInformation(out image);
            Console.WriteLine("Image:        {0} {1} {2}", image.ImageType, image.ImageSubType, image.ImageVersion);
            client.GetOperatingSystemInformation(out os);
            Console.WriteLine("OS:           {0} {1}", os.OsType, os.OsVersion);
            client.GetDiskSpaceInformation(out disk);
            Console.WriteLine("Disk space:   system {0}/{1} bytes free, data {2}/{3} bytes free", disk.SystemPartitionFree, disk.SystemPartitionTotal, disk.DataPartitionFree, disk.DataPartitionTotal);

            DateTime utc;
            TimeZoneInfo zone;
            client.GetDateAndTimeInformation(out utc, out zone);
            // The "u" format prints the value as it is, in the form "yyyy-MM-dd HH:mm:ssZ", with
            // no conversion. The zone's standard name follows it.
            Console.WriteLine("Date, time:   {0:u} ({1})", utc, zone.StandardName);

            using (var done = new ManualResetEvent(false))
            {
                VtpNetworkAdapterList adapters;
                // The start call reports its progress to the callback. The event is set when
                // progress reaches 100 or when the status fails, and the status is returned
                // unchanged.
                client.StartGetNetworkAdapterConfiguration((progress, status) => { if (progress == 100 || !status.Succeeded) done.Set(); return status; }, out adapters);
                // Waits at most 10000 ms, and after a timeout the loop still runs over whatever
                // the adapter list holds.
                done.WaitOne(10000);
                foreach (INetworkAdapter adapter in adapters)
                {
                    VIpv4Config ip;
                    VNetworkInterfaceType type;
                    adapter.GetDescription(out text);
                    adapter.GetInterfaceType(out type);
                    adapter.GetIpv4Config(out ip);
                    Console.WriteLine("Adapter:      {0} ({1}) {2}{3}", text, type, new IPAddress(ip.Ipv4Address), ip.DhcpEnabled ? " DHCP" : "");
                }
            }

            VtpApplicationList applications;
            client.GetListOfInstalledApplications(out applications);
            foreach (IVtpApplication application in applications)
            {
                Console.WriteLine("Application:  {0} \"{1}\" {2}{3}", application.ApplicationId, application.DisplayName, application.ApplicationVersion, application.IsActive ? " active" : "");
            }

            // Runs only with a third argument, and the read-back shows what the device actually
            // stored.
            if (description != null)
            {
                client.SetDeviceDescription(description);
                client.GetDeviceDescription(out text);
                Console.WriteLine("Description set, read back: {0}", text);
            }
            // The client is released before the connection it was created on.
            client.Release();
            connection.Release();
            return 0;
        }
    }
}
