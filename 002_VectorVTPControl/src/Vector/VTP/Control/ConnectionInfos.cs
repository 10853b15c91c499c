// The other halves of the connection-info wrappers, and the control service connection.
using System;
using System.Net;

namespace Vector.VTP.Control
{
    public abstract partial class IConnectionInfo
    {
        /// <summary>
        /// Hands the native pointer, cast to its base interface, to IObject, which keeps it as
        /// mObject; every subclass constructor chains through here, and Native() later reads that
        /// pointer back.
        /// </summary>
        protected unsafe IConnectionInfo(VtpControl.IConnectionInfo* info)
            : base((VtpControl.IObject*)info)
        {
        }

        /// <summary>How this connection reaches the device.</summary>
        public unsafe ConnectionType ConnectionType
        {
            get
            {
                // The value starts at -1 and the status of GetConnectionType is ignored, so a
                // failed read gives (ConnectionType)(-1), which matches no member.
                int type = -1;
                Native()->lpVtbl->GetConnectionType(Native(), &type);
                return (ConnectionType)type;
            }
        }

        /// <summary>
        /// Each subclass compares only its own fields and answers false for another subclass or
        /// null.
        /// </summary>
        public abstract bool Equals(IConnectionInfo other);

        public override int GetHashCode()
        {
            // The hash comes from the connection type alone, so infos that Equals calls equal
            // always share a hash, while infos that differ only in address or index share one too.
            return (int)ConnectionType;
        }

        /// <summary>Wraps a native connection info (taking its reference) in the class of its connection type.</summary>
        internal static unsafe IConnectionInfo Create(VtpControl.IConnectionInfo* info)
        {
            // A null native pointer yields a null wrapper instead of a wrapper around nothing.
            if (info == null)
            {
                return null;
            }
            int type = -1;
            info->lpVtbl->GetConnectionType(info, &type);
            // Only Usb (0) and Internet (3) get their own classes; IP (1), Hostname (2) and any
            // other value, including the -1 of a failed read, all become INetworkConnectionInfo.
            switch ((ConnectionType)type)
            {
                case ConnectionType.Usb:
                    return new IUsbConnectionInfo((VtpControl.IUsbConnectionInfo*)info);
                case ConnectionType.Internet:
                    return new IInternetConnectionInfo((VtpControl.IInternetConnectionInfo*)info);
                default:
                    return new INetworkConnectionInfo((VtpControl.INetworkConnectionInfo*)info);
            }
        }
    }

    public partial class IUsbConnectionInfo
    {
        public unsafe IUsbConnectionInfo(VtpControl.IUsbConnectionInfo* info)
            : base((VtpControl.IConnectionInfo*)info)
        {
        }

        /// <summary>A USB connection to the device of this hardware index and type.</summary>
        public unsafe IUsbConnectionInfo(uint hwIndex, uint hwType)
            : this(New())
        {
            // The chained this(New()) runs first, so the native object exists before these setters
            // write through it.
            HwIndex = hwIndex;
            HwType = hwType;
        }

        private static unsafe VtpControl.IUsbConnectionInfo* New()
        {
            VtpControl.IUsbConnectionInfo* info = null;
            // The pointer New returns becomes the object the wrapper holds; the status goes to
            // NativeInterop.Check.
            NativeInterop.Check(NativeInterop.CreateUsbConnectionInfo(&info));
            return info;
        }

        public unsafe uint HwType
        {
            // The getter ignores the status of the native call, so a failed read gives 0.
            get { uint value = 0; Native()->lpVtbl->GetHwType(Native(), &value); return value; }
            set { Native()->lpVtbl->SetHwType(Native(), value); }
        }

        public unsafe uint HwIndex
        {
            get { uint value = 0; Native()->lpVtbl->GetHwIndex(Native(), &value); return value; }
            set { Native()->lpVtbl->SetHwIndex(Native(), value); }
        }

        public override bool Equals(IConnectionInfo other)
        {
            IUsbConnectionInfo usb = other as IUsbConnectionInfo;
            // The "as" cast makes a non-USB info or null compare false before either field is
            // read.
            return usb != null && usb.HwType == HwType && usb.HwIndex == HwIndex;
        }
    }

    public partial class INetworkConnectionInfo
    {
        public unsafe INetworkConnectionInfo(VtpControl.INetworkConnectionInfo* info)
            : base((VtpControl.IConnectionInfo*)info)
        {
        }

        /// <summary>A connection to an IPv4 address, or else to the host of that name.</summary>
        public unsafe INetworkConnectionInfo(string ipAddress)
            : this(New(ipAddress))
        {
        }

        /// <summary>
        /// The native kind depends on the text: a string that IPAddress.TryParse accepts gets an IP
        /// info, and any other string gets a hostname info with the text stored unchanged.
        /// </summary>
        private static unsafe VtpControl.INetworkConnectionInfo* New(string ipAddress)
        {
            VtpControl.INetworkConnectionInfo* info = null;
            IPAddress address;
            if (IPAddress.TryParse(ipAddress, out address))
            {
                NativeInterop.Check(NativeInterop.CreateIPConnectionInfo(&info));
                NativeInterop.Check(info->lpVtbl->SetIpV4Address(info, BitConverter.ToUInt32(address.GetAddressBytes(), 0)));
            }
            else
            {
                NativeInterop.Check(NativeInterop.CreateHostnameConnectionInfo(&info));
                // fixed pins the string and yields a pointer to its null-terminated UTF-16
                // characters, and that pointer is only valid inside this block.
                fixed (char* name = ipAddress)
                {
                    NativeInterop.Check(info->lpVtbl->SetHostname(info, name));
                }
            }
            return info;
        }

        /// <summary>The IPv4 address: its network-order bytes read as one uint.</summary>
        public unsafe uint IpV4Address
        {
            get { uint value = 0; Native()->lpVtbl->GetIpV4Address(Native(), &value); return value; }
            set { Native()->lpVtbl->SetIpV4Address(Native(), value); }
        }

        public unsafe ushort Port
        {
            get { ushort value = 0; Native()->lpVtbl->GetPort(Native(), &value); return value; }
            set { Native()->lpVtbl->SetPort(Native(), value); }
        }

        /// <summary>
        /// Unlike the constructor, this passes the native status back to the caller instead of
        /// handing it to NativeInterop.Check.
        /// </summary>
        public unsafe VtpResult SetHostname(string hostname)
        {
            fixed (char* name = hostname)
            {
                return Native()->lpVtbl->SetHostname(Native(), name);
            }
        }

        public override unsafe bool Equals(IConnectionInfo other)
        {
            INetworkConnectionInfo network = other as INetworkConnectionInfo;
            string name, otherName;
            if (network == null)
            {
                return false;
            }
            // The statuses of both hostname reads are ignored. Equality also needs the same
            // connection type, so an IP info never equals a hostname info even when the port and
            // address match.
            NativeInterop.ReadString(Native(), Native()->lpVtbl->GetHostname, out name);
            NativeInterop.ReadString(network.Native(), network.Native()->lpVtbl->GetHostname, out otherName);
            return network.ConnectionType == ConnectionType && network.IpV4Address == IpV4Address && network.Port == Port && name == otherName;
        }
    }

    public partial class IInternetConnectionInfo
    {
        public unsafe IInternetConnectionInfo(VtpControl.IInternetConnectionInfo* info)
            : base((VtpControl.IConnectionInfo*)info)
        {
        }

        /// <summary>A connection through the remote core that the serialized configuration describes.</summary>
        public unsafe IInternetConnectionInfo(string serializedRemoteCoreConfig)
            : this(New())
        {
            // The constructor sets the configuration only after New has created the native object,
            // and it passes the status to NativeInterop.Check.
            NativeInterop.Check(SetRemoteCoreFullConfig(serializedRemoteCoreConfig));
        }

        private static unsafe VtpControl.IInternetConnectionInfo* New()
        {
            VtpControl.IInternetConnectionInfo* info = null;
            NativeInterop.Check(NativeInterop.CreateInternetConnectionInfo(&info));
            return info;
        }

        public unsafe VtpResult SetRemoteCoreFullConfig(string serializedConfig)
        {
            fixed (char* config = serializedConfig)
            {
                return Native()->lpVtbl->SetRemoteCoreFullConfig(Native(), config);
            }
        }

        public override unsafe bool Equals(IConnectionInfo other)
        {
            IInternetConnectionInfo internet = other as IInternetConnectionInfo;
            string config, otherConfig;
            // Because && short-circuits, a negative status from either configuration read ends the
            // comparison with false before the strings are compared.
            return internet != null
                && NativeInterop.ReadString(Native(), Native()->lpVtbl->GetRemoteCoreFullConfig, out config) >= 0
                && NativeInterop.ReadString(internet.Native(), internet.Native()->lpVtbl->GetRemoteCoreFullConfig, out otherConfig) >= 0
                && config == otherConfig;
        }
    }

    /// <summary>A session with one device; ControlAPI.CreateControlServiceConnection opens it.</summary>
    public class IControlServiceConnection : IObject
    {
        public unsafe IControlServiceConnection(VtpControl.IControlServiceConnection* connection)
            : base((VtpControl.IObject*)connection)
        {
        }

        public unsafe VtpControl.IControlServiceConnection* Native()
        {
            return (VtpControl.IControlServiceConnection*)mObject;
        }

        public unsafe bool IsConnected()
        {
            bool connected = false;
            // Native() is tested for null first, so a wrapper without a native object reports
            // false instead of being dereferenced; a negative status also gives false.
            return Native() != null && Native()->lpVtbl->IsConnected(Native(), &connected) >= 0 && connected;
        }

        /// <summary>The connection info the session was opened with, or null.</summary>
        public unsafe IConnectionInfo GetConnectionInfo()
        {
            VtpControl.IConnectionInfo* info = null;
            // On a non-negative status, Create wraps the returned pointer in the class of its
            // connection type; a negative status gives null.
            return Native()->lpVtbl->GetConnectionInfo(Native(), &info) >= 0 ? IConnectionInfo.Create(info) : null;
        }
    }
}
