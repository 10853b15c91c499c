/*
 * Client-side service that forwards Wi-Fi manager calls to a remote RPC proxy. Each public method
 * first announces the request over the MVVM Light messenger. It then wraps the RPC call in a
 * Request and puts it on the connection manager's message queue. The queued work runs the call,
 * reports error statuses, announces the end and returns a Response, whose status and data go to
 * the caller's callback if one was given. RpcManager is passed by reference into
 * Globals.CreateProxy, and every request checks it for null first; without it, requests return a
 * null status and default data.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using Vector.VTP.ControlPlugin.Messages;
using Vector.VTP.ControlPlugin.Properties;
using Vector.VTP.Core.VectorLightRPC;
using VTPModule;
using VectorLightRPCNet;
using System.Runtime.CompilerServices;

namespace Vector.VTP.ControlPlugin.Services
{
    internal class WiFiManagerService : ServiceBase<WiFiManager>, IWiFiManagerService
    {
        public WiFiManagerService(IConnectionManager connectionManager)
            : base(connectionManager) { }

        protected override void ProxyCreationStatus(int? statusCode)
        {
            // Only a status code of exactly 0 counts as available. Null or any non-zero code sends
            // a NotReachable message.
            Messenger.Default.Send(statusCode == 0
                                   ? new ServiceNotificationMessage<IWiFiManagerService>(Resources.WifiManagerServiceAvailable, ServiceNotificationType.Available)
                                   : new ServiceNotificationMessage<IWiFiManagerService>(Resources.WifiManagerServiceUnavailable, ServiceNotificationType.NotReachable));
        }

        protected override int? CreateProxy(ORB orbObject, uint connectionHandle)
        {
            Version exportedFileVersion;
            // The proxy named "WiFiManager" is created on the given ORB and connection handle and
            // written into RpcManager through the ref argument.
            return Globals.CreateProxy(orbObject, connectionHandle, "WiFiManager", ref RpcManager, out exportedFileVersion);
        }

        protected override string CreateStatusMessageFromStatusCode(StatusCode statusCode)
        {
            string statusMessage = string.Empty;
            // Only the listed codes map to a message. The three connect and configuration failures
            // share one text, NotSupported gets the request-denied text, and any other code
            // returns an empty string.
            switch (statusCode)
            {
                case StatusCode.WiFiManager_CannotConnect:
                case StatusCode.WiFiManager_CannotDeleteConfiguration:
                case StatusCode.WiFiManager_NoConnectionsActive:
                    statusMessage = Resources.ErrorMessageWifiManagerConfigrationInvalid;
                    break;
                case StatusCode.NotSupported:
                    statusMessage = Resources.ErrorMessageWifiManagerRequestDenied;
                    break;
            }
            return statusMessage;
        }

        protected override string StatusTitle
        {
            get
            {
                // Title text used for this service's status reports.
                return Resources.WifiManagerStatusTitle;
            }
        }

        public void GetWiFiMode(ServiceCallback<WiFiMode> callback)
        {
            NotifyRequestStart();

            // The first lambda is the queued work. The second receives its Response, skips a null
            // callback, and casts the data back to the requested type before calling the callback.
            var message = new Request(() =>
            {
                // If RpcManager is null, the status stays null and the callback gets WiFiMode.None
                // with a null status.
                int? statusCode = null;
                // Mode starts as None so the callback still receives a value when no proxy exists.
                var mode = WiFiMode.None;
                if (RpcManager != null)
                {
                    statusCode = RpcManager.GetWiFiMode(out mode);
                }
                // Error reporting runs before the end notice inside the queued work, so listeners
                // see an error status before RequestedData.
                NotifyStatusIfError(statusCode);
                NotifyRequestEnd();
                return new Response(statusCode, mode);
            }, response => { if (callback != null) { callback(response.StatusCode, (WiFiMode)response.Data); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        /// <summary>
        /// The callback is optional here. Passing null runs the call and drops its result.
        /// </summary>
        public void SetWiFiMode(WiFiMode mode, ServiceCallback callback = null)
        {
            NotifyRequestStart();

            var message = new Request(() =>
            {
                int? statusCode = null;
                if (RpcManager != null)
                {
                    statusCode = RpcManager.SetWiFiMode(mode);
                }
                NotifyStatusIfError(statusCode);
                NotifyRequestEnd();
                return new Response(statusCode);
            }, response => { if (callback != null) { callback(response.StatusCode); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        public void GetHotspotConfiguration(ServiceCallback<WiFiHotspotConfiguration> callback)
        {
            NotifyRequestStart();

            var message = new Request(() =>
            {
                int? statusCode = null;
                // A new, empty configuration is returned when there is no proxy, so the callback
                // receives an object rather than null.
                var configuration = new WiFiHotspotConfiguration();
                if (RpcManager != null)
                {
                    statusCode = RpcManager.GetHotspotConfiguration(out configuration);
                }
                NotifyRequestEnd();
                return new Response(statusCode, configuration);
            }, response => { if (callback != null) { callback(response.StatusCode, (WiFiHotspotConfiguration)response.Data); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        public void SetHotspotConfiguration(WiFiHotspotConfiguration config, string password, ServiceCallback callback = null)
        {
            NotifyRequestStart();

            var message = new Request(() =>
            {
                int? statusCode = null;
                if (RpcManager != null)
                {
                    // The password travels as its own argument next to the configuration.
                    statusCode = RpcManager.SetHotspotConfiguration(config, password);
                }
                NotifyStatusIfError(statusCode);
                NotifyRequestEnd();
                return new Response(statusCode);
            }, response => { if (callback != null) { callback(response.StatusCode); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        public void GetAvailableNetworks(ServiceCallback<IEnumerable<WiFiNetwork>> callback)
        {
            NotifyRequestStart();

            var message = new Request(() =>
            {
                int? statusCode = null;
                // Without a proxy, the callback gets an empty list rather than null.
                var networks = new List<WiFiNetwork>();
                if (RpcManager != null)
                {
                    // The same leading argument 0 is passed to every RPC call from here to the end
                    // of the class.
                    statusCode = RpcManager.GetAvailableNetworks(0, out networks);
                }
                NotifyStatusIfError(statusCode);
                NotifyRequestEnd();
                return new Response(statusCode, networks);
            }, response => { if (callback != null) { callback(response.StatusCode, (IEnumerable<WiFiNetwork>)response.Data); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        public void GetWiFiConfigurations(ServiceCallback<IEnumerable<WiFiConfiguration>> callback)
        {
            NotifyRequestStart();

            var message = new Request(() =>
            {
                int? statusCode = null;
                var configurations = new List<WiFiConfiguration>();
                if (RpcManager != null)
                {
                    statusCode = RpcManager.GetConfigurations(0, out configurations);
                }
                NotifyStatusIfError(statusCode);
                NotifyRequestEnd();
                return new Response(statusCode, configurations);
            }, response => { if (callback != null) { callback(response.StatusCode, (IEnumerable<WiFiConfiguration>)response.Data); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        /// <summary>
        /// Same flow as GetWiFiConfigurations but with the WiFiConfiguration2 type and the
        /// GetConfigurations2 RPC.
        /// </summary>
        public void GetWiFiConfigurations2(ServiceCallback<IEnumerable<WiFiConfiguration2>> callback)
        {
            NotifyRequestStart();

            var message = new Request(() =>
            {
                int? statusCode = null;
                var configurations = new List<WiFiConfiguration2>();
                if (RpcManager != null)
                {
                    statusCode = RpcManager.GetConfigurations2(0, out configurations);
                }
                NotifyStatusIfError(statusCode);
                NotifyRequestEnd();
                return new Response(statusCode, configurations);
            }, response => { if (callback != null) { callback(response.StatusCode, (IEnumerable<WiFiConfiguration2>)response.Data); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        public void SetWiFiConfiguration(WiFiConfiguration configuration, ServiceCallback callback)
        {
            NotifyRequestStart();

            var message = new Request(() =>
            {
                int? statusCode = null;
                if (RpcManager != null)
                {
                    statusCode = RpcManager.SetConfiguration(0, configuration, true);
                }
                NotifyStatusIfError(statusCode);
                NotifyRequestEnd();
                return new Response(statusCode);
            }, response => { if (callback != null) { callback(response.StatusCode); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        /// <summary>
        /// Same flow as SetWiFiConfiguration but with the WiFiConfiguration2 type and the
        /// SetConfiguration2 RPC.
        /// </summary>
        public void SetWiFiConfiguration2(WiFiConfiguration2 configuration, ServiceCallback callback)
        {
            NotifyRequestStart();

            var message = new Request(() =>
            {
                int? statusCode = null;
                if (RpcManager != null)
                {
                    statusCode = RpcManager.SetConfiguration2(0, configuration, true);
                }
                NotifyStatusIfError(statusCode);
                NotifyRequestEnd();
                return new Response(statusCode);
            }, response => { if (callback != null) { callback(response.StatusCode); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        public void RemoveConfiguration(string configurationName, ServiceCallback callback)
        {
            NotifyRequestStart();

            var message = new Request(() =>
            {
                int? statusCode = null;
                // Removal takes a full WiFiConfiguration, so one is built with only ConfigId set
                // from the given name. Its other fields keep their defaults.
                var configuration = new WiFiConfiguration
                {
                    ConfigId = configurationName
                };

                if (RpcManager != null)
                {
                    statusCode = RpcManager.RemoveConfiguration(0, configuration);
                }
                NotifyStatusIfError(statusCode);
                NotifyRequestEnd();
                return new Response(statusCode);
            }, response => { if (callback != null) { callback(response.StatusCode); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        public void SetWiFiConfigurationPosition(string configurationName, uint position, ServiceCallback callback)
        {
            NotifyRequestStart();

            var message = new Request(() =>
            {
                int? statusCode = null;
                if (RpcManager != null)
                {
                    // Name and position go to the RPC unchanged; no range check is made on
                    // position here.
                    statusCode = RpcManager.SetConfigurationPosition(0, configurationName, position);
                }

                NotifyStatusIfError(statusCode);
                NotifyRequestEnd();
                return new Response(statusCode);
            }, response => { if (callback != null) { callback(response.StatusCode); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        public void GetCurrentWiFiConnection(ServiceCallback<WiFiConnection> callback)
        {
            NotifyRequestStart();

            var message = new Request(() =>
            {
                int? statusCode = null;
                // The connection stays null when there is no proxy, so callbacks must accept a
                // null WiFiConnection.
                WiFiConnection connection = null;

                if (RpcManager != null)
                {
                    statusCode = RpcManager.GetConnectionStatus(0, out connection);
                }

                NotifyStatusIfError(statusCode);
                NotifyRequestEnd();
                return new Response(statusCode, connection);
            }, response => { if (callback != null) { callback(response.StatusCode, (WiFiConnection)response.Data); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        /// <summary>
        /// CallerMemberName fills methodName with the calling member's name, such as "GetWiFiMode",
        /// which becomes the text of the RequestingData message.
        /// </summary>
        private void NotifyRequestStart([CallerMemberName] string methodName = null)
        {
            Messenger.Default.Send(new ServiceNotificationMessage<IWiFiManagerService>(methodName, ServiceNotificationType.RequestingData));
        }

        /// <summary>
        /// Although it is called from inside the queued lambda, the name filled in is still the
        /// enclosing public method's name. That lets start and end messages for the same request
        /// carry the same text.
        /// </summary>
        private void NotifyRequestEnd([CallerMemberName] string methodName = null)
        {
            Messenger.Default.Send(new ServiceNotificationMessage<IWiFiManagerService>(methodName, ServiceNotificationType.RequestedData));
        }
    }
}
