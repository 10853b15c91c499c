using GalaSoft.MvvmLight.Messaging;
using Vector.VTP.ControlPlugin.Messages;
using Vector.VTP.ControlPlugin.Properties;
using Vector.VTP.Core.VectorLightRPC;
using Vector.VTP.Core.VTPIDL;
using VectorLightRPCNet;
using VTPModule;

namespace Vector.VTP.ControlPlugin.Services
{
    /// <summary>
    /// Base for one RPC proxy per service: it creates the proxy on connect, disposes it on a broken
    /// connection and turns error codes into status messages.
    /// </summary>
    internal abstract class ServiceBase<T> where T : ServantProxy
    {
        protected T RpcManager;
        protected readonly IConnectionManager ConnectionManager;

        protected ServiceBase(IConnectionManager connectionManager)
        {
            ConnectionManager = connectionManager;
            // Registration is for this instance's lifetime with the default messenger; each new
            // connection message recreates the proxy.
            Messenger.Default.Register<DeviceConnectionMessage>(this, HandleDeviceConnectionMessage);

            // Covers services created after the device is already connected, when no ActiveConnectionChanged
            // message will come.
            RefreshConnection();
        }

        /// <summary>
        /// Must notify user of success/fail using a ServiceNotificationMessage.
        /// </summary>
        protected abstract void ProxyCreationStatus(int? statusCode);

        protected abstract int? CreateProxy(ORB orbObject, uint connectionHandle);
        protected abstract string CreateStatusMessageFromStatusCode(StatusCode statusCode);

        protected abstract string StatusTitle { get; }

        private void HandleDeviceConnectionMessage(DeviceConnectionMessage message)
        {
            if (message.DeviceConnectionType == DeviceConnectionType.ActiveConnectionChanged)
            {
                RefreshConnection();
            }
            else if(message.DeviceConnectionType == DeviceConnectionType.ConnectionBroken)
            {
                CloseConnection();
            }
        }

        private void RefreshConnection()
        {
            if (ConnectionManager.Connected)
            {
                // Close last object's RPC connection if it is open
                if (RpcManager != null)
                {
                    // The old proxy is disposed immediately on the calling thread, so queued
                    // requests that run before the new proxy exists find null and report no-proxy
                    // status.
                    RpcManager.Dispose();
                    RpcManager = null;
                }

                // RPC management must be on message handler thread. So do RPC calls in Request(), 
                // then do work with returned result in next lambda

                var request = new Request(() =>
                {
                    var status = CreateProxy(ConnectionManager.CurrentRpcClient.OrbObject,
                        ConnectionManager.CurrentRpcClient.ConnectionHandle);

                    return new Response(status);
                },
                response =>
                {
                    // Called with null as well as error codes; subclasses treat anything but 0 as
                    // unavailable.
                    ProxyCreationStatus(response.StatusCode);
                });

                ConnectionManager.AddRequestToMessageQueue(request);
            }
        }


        private void CloseConnection()
        {
            // Close last object's RPC connection if it is open
            if (RpcManager != null)
            {
                RpcManager.Dispose();
                RpcManager = null;
            }
        }

        protected void NotifyStatusIfError(int? statusCode)
        {
            // A null status means no call was made and 0 means success; neither produces a
            // message.
            if (statusCode != 0 && statusCode != null)
            {
                var status = (StatusCode)statusCode;
                var message = CreateStatusMessageFromStatusCode(status);

                if (!string.IsNullOrEmpty(message))
                {
                    Messenger.Default.Send(new StatusMessage(this, (int)statusCode, Resources.ErrorLevelError,
                        message, Resources.ScriptConfigurator_16));
                }
            }
        }


    }
}
