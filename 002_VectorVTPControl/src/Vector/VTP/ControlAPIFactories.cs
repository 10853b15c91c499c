// The other half of ControlAPI: the factories of connection infos, connections and clients.
using Vector.VTP.Control;

namespace Vector.VTP
{
    public partial class ControlAPI
    {
        /// <summary>Opens a session with the device that info describes.</summary>
        public static unsafe VtpResult CreateControlServiceConnection(IConnectionInfo info, out IControlServiceConnection connection)
        {
            VtpControl.IControlServiceConnection* native = null;
            int hr = NativeInterop.CreateControlServiceConnection(info.Native(), &native);
            // A wrapper is built only when hr is non-negative and a pointer came back. On failure
            // connection is null, and hr is returned for the caller to check.
            connection = hr >= 0 && native != null ? new IControlServiceConnection(native) : null;
            return hr;
        }

        /// <summary>Creates the control client of an open session.</summary>
        public static unsafe VtpResult CreateControlServiceClient(ref IControlServiceConnection connection, out IControlServiceClient client)
        {
            VtpControl.IControlServiceClient* native = null;
            // connection is taken by ref but not reassigned here; only its native pointer is read.
            int hr = NativeInterop.CreateControlServiceClient(connection.Native(), &native);
            client = hr >= 0 && native != null ? new IControlServiceClient(native) : null;
            return hr;
        }

        public static unsafe VtpResult CreateIPConnectionInfo(out INetworkConnectionInfo info)
        {
            VtpControl.INetworkConnectionInfo* native = null;
            int hr = NativeInterop.CreateIPConnectionInfo(&native);
            // Unlike the connection and client factories, the info factories wrap any non-null
            // pointer without looking at hr.
            info = native != null ? new INetworkConnectionInfo(native) : null;
            return hr;
        }

        public static unsafe VtpResult CreateHostnameConnectionInfo(out INetworkConnectionInfo info)
        {
            VtpControl.INetworkConnectionInfo* native = null;
            // Produces the same INetworkConnectionInfo type as CreateIPConnectionInfo; only the
            // native factory called differs.
            int hr = NativeInterop.CreateHostnameConnectionInfo(&native);
            info = native != null ? new INetworkConnectionInfo(native) : null;
            return hr;
        }

        public static unsafe VtpResult CreateUsbConnectionInfo(out IUsbConnectionInfo info)
        {
            VtpControl.IUsbConnectionInfo* native = null;
            int hr = NativeInterop.CreateUsbConnectionInfo(&native);
            info = native != null ? new IUsbConnectionInfo(native) : null;
            return hr;
        }

        public static unsafe VtpResult CreateInternetConnectionInfo(out IInternetConnectionInfo info)
        {
            VtpControl.IInternetConnectionInfo* native = null;
            int hr = NativeInterop.CreateInternetConnectionInfo(&native);
            info = native != null ? new IInternetConnectionInfo(native) : null;
            return hr;
        }

        /// <summary>The display name of an XL hardware type on a device of this hardware type.</summary>
        public static unsafe VtpResult GetXlHardwareName(VHardwareType hardwareType, VXlHwType xlHardwareType, out string name)
        {
            // Starts null so the non-null check below catches a call that writes nothing.
            sbyte* native = null;
            int hr = NativeInterop.GetXlHardwareName(hardwareType, xlHardwareType, &native);
            // new string(sbyte*) copies the 8-bit text up to its null terminator; the native
            // buffer itself is not freed here.
            name = hr >= 0 && native != null ? new string(native) : null;
            return hr;
        }
    }
}
