/*
 * Reads and writes the remote core settings through the RemoteCoreManager proxy, exposing each
 * call as a Task. Each public method sends a start notification and queues a Request whose RPC
 * runs on the connection manager's message handler. The task completes only when the request's
 * response lambda runs, wrapping the Response in a StatusResult. Failures are sent through
 * NotifyStatusIfError from ServiceBase.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Vector.VTP.ControlPlugin.Messages;
using Vector.VTP.ControlPlugin.Properties;
using Vector.VTP.Core.VectorLightRPC;
using VTPModule;

namespace Vector.VTP.ControlPlugin.Services
{
	internal class RemoteCoreManagerService:ServiceBase<RemoteCoreManager>, IRemoteCoreManagerService
	{
        public RemoteCoreManagerService(IConnectionManager connectionManager): base(connectionManager)
        {
        }

        public Task<StatusResult<RemoteCoreSettings>> GetRemoteCoreSettings()
        {
            NotifyRequestStart();
            var tcs = new TaskCompletionSource<StatusResult<RemoteCoreSettings>>();
            // The returned task completes only when the response lambda calls SetResult, after the
            // RPC lambda has run on the queue.
            var request = new Request(CallGetRemoteCoreSettings, response => tcs.SetResult(new StatusResult<RemoteCoreSettings>(response)));
            ConnectionManager.AddRequestToMessageQueue(request);

            return tcs.Task;
        }

        public Task<StatusResult> SetRemoteCoreSettings(RemoteCoreSettings settings)
        {
            NotifyRequestStart();
            var tcs = new TaskCompletionSource<StatusResult>();
            var request = new Request(()=>CallSetRemoteCoreSettings(settings), response => tcs.SetResult(new StatusResult(response)));
            ConnectionManager.AddRequestToMessageQueue(request);

            return tcs.Task;
        }

        private Response CallGetRemoteCoreSettings()
        {
            // Starts nonzero, so with no proxy the call counts as failed. It is then sent through
            // NotifyStatusIfError and returned as the status.
            var statusCode = 999;

            RemoteCoreSettings settings = null;

            if (RpcManager != null)
            {
                statusCode = RpcManager.LoadRemoteCoreSettings(ref settings);
            }

            // The end notification is sent after any error message, on the message handler thread.
            NotifyStatusIfError(statusCode); 
            // The name is passed explicitly because the caller here is CallGetRemoteCoreSettings.
            // That keeps it equal to the "GetRemoteCoreSettings" name the start notification took
            // from the public method.
            NotifyRequestEnd("GetRemoteCoreSettings");

            return new Response(statusCode, settings);
        }

        private Response CallSetRemoteCoreSettings(RemoteCoreSettings settings)
        {
            var statusCode = 999;

            if (RpcManager != null)
            {
                statusCode = RpcManager.SaveRemoteCoreSettings(settings);
            }

            NotifyStatusIfError(statusCode);
            NotifyRequestEnd("SetRemoteCoreSettings");

            return new Response(statusCode); 
        }


        /// <summary>
        /// A null status is treated like any nonzero code and reported as NotReachable.
        /// </summary>
        protected override void ProxyCreationStatus(int? statusCode)
        {
            Messenger.Default.Send(statusCode == 0
                ? new ServiceNotificationMessage<IRemoteCoreManagerService>(Resources.RemoteCoreManagerServiceAvailable,
                    ServiceNotificationType.Available)
                : new ServiceNotificationMessage<IRemoteCoreManagerService>(
                    Resources.RemoteCoreManagerServiceUnavailable,
                    ServiceNotificationType.NotReachable));
        }

        protected override int? CreateProxy(VectorLightRPCNet.ORB orbObject, uint connectionHandle)
        {
            VectorLightRPCNet.Version version;

            return Globals.CreateProxy(orbObject, connectionHandle,
                "RemoteCoreManager", ref RpcManager, out version);
        }

        /// <summary>
        /// Every nonzero status maps to the same unknown-error text, so NotifyStatusIfError sends a
        /// message for each failure.
        /// </summary>
        protected override string CreateStatusMessageFromStatusCode(StatusCode statusCode)
        {
            return Resources.ErrorMessageRemoteCoreManagerUnknownError;
        }

        protected override string StatusTitle
        {
            get { return Resources.RemoteCoreManagerStatusTitle; }
        }


        /// <summary>
        /// CallerMemberName fills in the calling method's name, for example "SetRemoteCoreSettings"
        /// when that method calls this with no argument.
        /// </summary>
        private static void NotifyRequestStart([CallerMemberName] string methodName = "")
        {
            Messenger.Default.Send(new ServiceNotificationMessage<IRemoteCoreManagerService>(methodName,
                ServiceNotificationType.RequestingData));
        }

        private static void NotifyRequestEnd([CallerMemberName] string methodName = "")
        {
            Messenger.Default.Send(new ServiceNotificationMessage<IRemoteCoreManagerService>(methodName,
                ServiceNotificationType.RequestedData));
        }
    }
}
