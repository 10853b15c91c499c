/*
 * Four public methods funnel into two private helpers that differ only in the adapter handed to
 * the RPC proxy. Each helper sends a RequestingData notice through the default messenger. It then
 * queues a Request on the connection manager: the request's work delegate calls the proxy held in
 * RpcManager, converts between AdapterSettings and IpAdapterSettings with
 * AdapterSettingsMarshaler, sends the error and RequestedData notices and returns a Response,
 * which the second delegate unpacks for the callback. The proxy comes from Globals.CreateProxy
 * under the name "EthernetManager" and is written into RpcManager by reference.
 */
using System;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Messaging;
using Vector.VTP.ControlPlugin.Messages;
using Vector.VTP.ControlPlugin.Properties;
using Vector.VTP.ControlPlugin.Services.Marshaling;
using Vector.VTP.ControlPlugin.Services.Models;
using Vector.VTP.Core.VectorLightRPC;
using VTPModule;
using VectorLightRPCNet;

namespace Vector.VTP.ControlPlugin.Services
{
    /// <summary>
    /// Queues ethernet manager calls for the LAN and the WiFi adapter of one device. Each public
    /// method announces its start at once, runs the remote call later from the connection manager's
    /// queue and hands the status code and result to the optional callback.
    /// </summary>
    internal class EthernetManagerService : ServiceBase<EthernetManager>, IEthernetManagerService
    {
        public EthernetManagerService(IConnectionManager connectionManager)
            : base(connectionManager) { }

        /// <summary>
        /// A status of 0 counts as available; any other value, null included since a null int?
        /// never equals 0, is reported as not reachable.
        /// </summary>
        protected override void ProxyCreationStatus(int? statusCode)
        {
            Messenger.Default.Send(statusCode == 0
                                   ? new ServiceNotificationMessage<IEthernetManagerService>(Resources.ServiceMessageServiceAvailable, ServiceNotificationType.Available)
                                   : new ServiceNotificationMessage<IEthernetManagerService>(Resources.ServiceMessageServiceNotAvailable, ServiceNotificationType.NotReachable));
        }

        protected override int? CreateProxy(ORB orbObject, uint connectionHandle)
        {
            VectorLightRPCNet.Version exportedFileVersion;
            // RpcManager is passed by reference so the created proxy lands in the field the queued
            // requests read; the exported file version is not used.
            return Globals.CreateProxy(orbObject, connectionHandle, "EthernetManager", ref RpcManager, out exportedFileVersion);
        }

        protected override string CreateStatusMessageFromStatusCode(StatusCode statusCode)
        {
            // Status codes not listed below give an empty message, and a read-only configuration
            // and a failed write share the set-adapter message.
            string statusMessage = string.Empty;
            switch (statusCode)
            {
                case StatusCode.ACCESS_DENIED:
                    statusMessage = Resources.ErrorMessageAccessDenied;
                    break;
                case StatusCode.CONFIGURATION_READONLY:
                case StatusCode.CONFIGURATION_WRITE_ERROR:
                    statusMessage = Resources.ErrorMessageSetIpAdapter;
                    break;
                case StatusCode.CONFIGURATION_READ_ERROR:
                    statusMessage = Resources.ErrorMessageQueryIpAdapterInfo;
                    break;
            }
            return statusMessage;
        }

        protected override string StatusTitle
        {
            get { return Resources.ErrorMessageTitleEthernetConfiguration; }
        }

        public void GetLanAdapterSettings(ServiceCallback<AdapterSettings> callback)
        {
            GetAdapterSettings(EthernetAdapterType.Lan, callback);
        }

        public void GetWiFiAdapterSettings(ServiceCallback<AdapterSettings> callback)
        {
            GetAdapterSettings(EthernetAdapterType.WiFi, callback);
        }

        public void SetLanAdapterSettings(AdapterSettings settings, ServiceCallback callback = null)
        {
            SetAdapterSettings(EthernetAdapterType.Lan, settings, callback);
        }

        public void SetWiFiAdapterSettings(AdapterSettings settings, ServiceCallback callback = null)
        {
            SetAdapterSettings(EthernetAdapterType.WiFi, settings, callback);
        }

        /// <summary>
        /// If RpcManager is null when the request runs, the callback gets a null status and null
        /// settings.
        /// </summary>
        private void GetAdapterSettings(EthernetAdapterType adapter, ServiceCallback<AdapterSettings> callback, [CallerMemberName] string methodName = "")
        {
            // With no methodName given, CallerMemberName fills in the public caller, so a call
            // through GetLanAdapterSettings announces "GetLanAdapterSettings" here and again at
            // the end.
            NotifyRequestStart(methodName);

            // RpcManager is read inside the work delegate, not when this method is called.
            var message = new Request(() =>
            {
                int? statusCode = null;
                IpAdapterSettings settings = null;
                if (RpcManager != null)
                {
                    statusCode = RpcManager.GetAdapterSettings(adapter, out settings);
                }
                NotifyStatusIfError(statusCode);
                NotifyRequestEnd(methodName);
                // A null settings object marshals to null, so the callback's data is null whenever
                // the call left it unfilled.
                return new Response(statusCode, AdapterSettingsMarshaler.ToAdapterSettings(settings));
            }, response => { if (callback != null) { callback(response.StatusCode, (AdapterSettings)response.Data); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        private void SetAdapterSettings(EthernetAdapterType adapter, AdapterSettings settings, ServiceCallback callback, [CallerMemberName] string methodName = "")
        {
            NotifyRequestStart(methodName);

            var message = new Request(() =>
            {
                int? statusCode = null;
                if (RpcManager != null)
                {
                    // A null settings argument is marshaled to null and passed on to the proxy as
                    // is.
                    statusCode = RpcManager.SetAdapterSettings(adapter, AdapterSettingsMarshaler.ToIpAdapterSettings(settings));
                }
                // Both notices are sent inside the work delegate, before the Response exists, so
                // RequestedData goes out before the callback can see the result.
                NotifyStatusIfError(statusCode);
                NotifyRequestEnd(methodName);
                return new Response(statusCode);
            }, response => { if (callback != null) { callback(response.StatusCode); } });
            ConnectionManager.AddRequestToMessageQueue(message);
        }

        /// <summary>
        /// The notice text is the method name, with RequestingData marking the start and
        /// RequestedData the end.
        /// </summary>
        private static void NotifyRequestStart(string methodName)
        {
            Messenger.Default.Send(new ServiceNotificationMessage<IEthernetManagerService>(methodName, ServiceNotificationType.RequestingData));
        }

        private static void NotifyRequestEnd(string methodName)
        {
            Messenger.Default.Send(new ServiceNotificationMessage<IEthernetManagerService>(methodName, ServiceNotificationType.RequestedData));
        }
    }
}
