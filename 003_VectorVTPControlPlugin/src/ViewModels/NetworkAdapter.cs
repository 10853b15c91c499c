using Vector.VTP.Control;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /// <summary>
    /// Thin wrapper that exposes an INetworkAdapter's calls. Description and InterfaceType turn
    /// failed calls into fallback values.
    /// </summary>
    public class NetworkAdapter
    {
        INetworkAdapter Adapter { get; }

        /// <summary>
        /// Lets a wrapper be passed wherever INetworkAdapter is expected. A null wrapper throws
        /// here, because a.Adapter is read without a check.
        /// </summary>
        public static implicit operator INetworkAdapter(NetworkAdapter a)
        {
            return a.Adapter;
        }

        /// <summary>
        /// The adapter is stored as given and never checked, so a null adapter fails only on first
        /// use.
        /// </summary>
        public NetworkAdapter(INetworkAdapter adapter)
        {
            Adapter = adapter;
        }

        /// <summary>
        /// Calls the adapter on every read. A failed call yields an empty string, so callers cannot
        /// tell a failure from an empty description.
        /// </summary>
        public string Description => Adapter.GetDescription(out string description).Succeeded ? description : string.Empty;

        /// <summary>
        /// Returns the network interface type.
        /// </summary>
        public VNetworkInterfaceType InterfaceType => Adapter.GetInterfaceType(out VNetworkInterfaceType type).Succeeded ? type : VNetworkInterfaceType.Unknown;

        /// <summary>
        /// Configures the network settings of the network interface. 
        /// </summary>
        /// <param name="ipv4Config">
        /// Settings to be applied to the network interface.
        /// </param>
        /// <returns>
        /// Value getter returns a VtpResult object.<br/>
        /// Number value contains one of the following error codes. Check with VtpResult.Succeeded first, to see if an error occured.<br/>
        /// <table>
        ///   <tr>
        ///     <th>Value</th>
        ///     <th>Description</th>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_SUCCESS</td>
        ///     <td>No error occurred.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_DEVICE_MANAGER_FAILED</td>
        ///     <td>Device manager failed to provide a proper handle.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_FILE_NOT_FOUND</td>
        ///     <td>File handle associated with network interface provided by the device manager is invalid.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_ACCESS_DENIED</td>
        ///     <td>Resource access permission of the environment setter module is not sufficient.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_PATH_NOT_FOUND</td>
        ///     <td>Failed to find the network setting repository.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_PRIVILEGE_NOT_HELD</td>
        ///     <td>Microsoft networking components insufficient to fulfill the request.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_UNIDENTIFIED_ERROR</td>
        ///     <td>The error could not be identified.</td>
        ///   </tr>
        /// </table>
        /// </returns>
        public VtpResult SetIpv4Config(VIpv4Config ipv4Config)
        {
            // Passes the call straight through. The result holds one of the codes listed above, so
            // check Succeeded before reading it.
            return Adapter.SetIpv4Config(ipv4Config);
        }
        /// <summary>
        /// Determines network parameter of the network interface. 
        /// </summary>
        /// <param name="ipv4Config">
        /// Parameter which defines how the network configuration will look like afterwards.
        /// </param>
        /// <returns>
        /// Value getter returns a VtpResult object.<br/>
        /// Number value contains one of the following error codes. Check with VtpResult.Succeeded first, to see if an error occured.<br/>
        /// <table>
        ///   <tr>
        ///     <th>Value</th>
        ///     <th>Description</th>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_SUCCESS</td>
        ///     <td>No error occurred.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_DEVICE_MANAGER_FAILED</td>
        ///     <td>Device manager failed to provide a proper handle.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_FILE_NOT_FOUND</td>
        ///     <td>File handle associated with network interface provided by the device manager is invalid.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_PATH_NOT_FOUND</td>
        ///     <td>Failed to find the network setting repository.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_UNIDENTIFIED_ERROR</td>
        ///     <td>The error could not be identified.</td>
        ///   </tr>
        /// </table>
        /// </returns>
        public VtpResult GetIpv4Config(out VIpv4Config ipv4Config)
        {
            // Passes the call straight through. Use ipv4Config only when the returned result
            // reports success.
            return Adapter.GetIpv4Config(out ipv4Config);
        }

        /// <summary>
        /// Collects the advanced network parameters of the network interface. There exists only one IAdvancedNetworkParameters object on target, and this is updated
        /// after a successful call to this method, so there is no need to refresh the returned <see cref="IAdvancedNetworkParameters"/> object.
        /// </summary>
        /// <param name="advancedNetworkParameters">
        /// Variable to store the resulting data to.
        /// </param>
        /// <returns>
        /// Value getter returns a VtpResult object.<br/>
        /// Number value contains one of the following error codes. Check with VtpResult.Succeeded first, to see if an error occured.<br/>
        /// <table>
        ///   <tr>
        ///     <th>Value</th>
        ///     <th>Description</th>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_SUCCESS</td>
        ///     <td>No error occurred.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_DEVICE_MANAGER_FAILED</td>
        ///     <td>Device manager failed to provide a proper handle.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_FILE_NOT_FOUND</td>
        ///     <td>File handle associated with network interface provided by the device manager is invalid.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_PATH_NOT_FOUND</td>
        ///     <td>Failed to find the network setting repository.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_UNIDENTIFIED_ERROR</td>
        ///     <td>The error could not be identified.</td>
        ///   </tr>
        /// </table>
        /// </returns>
        public VtpResult GetAdvancedNetworkParameters(out IAdvancedNetworkParameters advancedNetworkParameters)
        {
            // Passes the call straight through. Per the summary, the out object is the single
            // shared instance that later successful calls update.
            return Adapter.GetAdvancedNetworkParameters(out advancedNetworkParameters);
        }

        /// <summary>
        /// Determines the network connektion state of the network interface. 
        /// </summary>
        /// <param name="networkConnectionState">
        /// NetworkConnectionState to store the resulting response to.
        /// </param>
        /// <returns>
        /// Value getter returns a VtpResult object.<br/>
        /// Number value contains one of the following error codes. Check with VtpResult.Succeeded first, to see if an error occured.<br/>
        /// <table>
        ///   <tr>
        ///     <th>Value</th>
        ///     <th>Description</th>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_SUCCESS</td>
        ///     <td>No error occurred.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_DEVICE_MANAGER_FAILED</td>
        ///     <td>Device manager failed to provide a proper handle.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_FILE_NOT_FOUND</td>
        ///     <td>File handle associated with network interface provided by the device manager is invalid.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_PATH_NOT_FOUND</td>
        ///     <td>Failed to find the network setting repository.</td>
        ///   </tr>
        ///   <tr>
        ///     <td>ERROR_UNIDENTIFIED_ERROR</td>
        ///     <td>The error could not be identified.</td>
        ///   </tr>
        /// </table>
        /// </returns>
        public VtpResult GetConnectionState(out VNetworkConnectionState networkConnectionState)
        {
            // Passes the call straight through. Read networkConnectionState only after checking
            // Succeeded on the result.
            return Adapter.GetConnectionState(out networkConnectionState);
        }
    }
}
