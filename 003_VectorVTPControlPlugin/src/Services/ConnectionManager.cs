namespace Vector.VTP.ControlPlugin.Services
{
    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Threading;
    using GalaSoft.MvvmLight.Messaging;
    using Vector.VTP.ControlPlugin.Messages;
    using Vector.VTP.ControlPlugin.Services.Models;
    using Vector.VTP.Core.Logging.Logger;
    using Vector.VTP.Core.VectorLightRPC;

    /// <summary>
    /// Keeps the active connection to the device and the RPC client opened on it. All RPC work of
    /// the services runs on one message thread owned by this class: each queued request's call
    /// runs there, then its response handler, in the order the requests were added.
    /// </summary>
    internal class ConnectionManager : IConnectionManager, IDisposable
    {
        #region fields

        /// <summary>
        /// Requests waiting for the message thread.
        /// </summary>
        private readonly BlockingCollection<Request> mRequestQueue = new BlockingCollection<Request>();

        /// <summary>
        /// Guards the active connection and its client.
        /// </summary>
        private readonly object mConnectionLock = new object();

        private readonly Thread mMessageThread;

        private Connection mActiveConnection = Connection.Empty;

        private Client mCurrentRpcClient;

        /// <summary>
        /// Set once a broken connection has been announced, so it is announced only once.
        /// </summary>
        private bool mConnectionBrokenSent;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionManager"/> class and starts its
        /// message thread. No connection is active until <see cref="SetActiveConnection"/> is called.
        /// </summary>
        public ConnectionManager()
        {
            mMessageThread = new Thread(ProcessRequests)
            {
                IsBackground = true,
                Name = "ConnectionManager message thread"
            };
            mMessageThread.Start();
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets a value indicating whether an RPC client is open on the active connection.
        /// </summary>
        public bool Connected
        {
            get
            {
                lock (mConnectionLock)
                {
                    return mCurrentRpcClient != null && mCurrentRpcClient.IsConnected;
                }
            }
        }

        /// <summary>
        /// Gets the RPC client of the active connection, or null when there is none.
        /// </summary>
        public IClient CurrentRpcClient
        {
            get
            {
                lock (mConnectionLock)
                {
                    return mCurrentRpcClient;
                }
            }
        }

        /// <summary>
        /// Gets the active connection; <see cref="Connection.Empty"/> when there is none.
        /// </summary>
        public Connection ActiveConnection
        {
            get
            {
                lock (mConnectionLock)
                {
                    return mActiveConnection;
                }
            }
        }

        public ILogger Logger { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Makes the connection the active one: the previous client is closed and the previous
        /// connection released, a client is opened on the device the connection names, and the
        /// change is announced with a <see cref="DeviceConnectionMessage"/>, so that the services
        /// create their proxies on the new client.
        /// </summary>
        public void SetActiveConnection(Connection connection)
        {
            if (connection == null || connection.Equals(Connection.Empty))
            {
                ResetActiveConnection();
                return;
            }

            lock (mConnectionLock)
            {
                CloseActiveConnection();

                mActiveConnection = connection;
                mCurrentRpcClient = new Client(connection.DeviceName);
                mConnectionBrokenSent = false;
            }

            Messenger.Default.Send(new ConnectionNameChangedMessage(connection.DeviceName, connection.Name));
            Messenger.Default.Send(new DeviceConnectionMessage(connection.DeviceName, connection.Name, DeviceConnectionType.ActiveConnectionChanged));
        }

        /// <summary>
        /// Closes the client of the active connection and releases it. The services learn that
        /// there is no device any more through a <see cref="DeviceConnectionMessage"/>.
        /// </summary>
        public void ResetActiveConnection()
        {
            string deviceName;
            lock (mConnectionLock)
            {
                if (mActiveConnection.Equals(Connection.Empty) && mCurrentRpcClient == null)
                {
                    return;
                }

                deviceName = mActiveConnection.DeviceName;
                CloseActiveConnection();
            }

            Messenger.Default.Send(new DeviceConnectionMessage(deviceName, string.Empty, DeviceConnectionType.ConnectionBroken));
        }

        /// <summary>
        /// Queues a request for the message thread.
        /// </summary>
        public void AddRequestToMessageQueue(Request request)
        {
            if (request != null && !mRequestQueue.IsAddingCompleted)
            {
                mRequestQueue.Add(request);
            }
        }

        /// <summary>
        /// Stops the message thread after the queued requests and closes the active connection.
        /// </summary>
        public void Dispose()
        {
            mRequestQueue.CompleteAdding();
            if (Thread.CurrentThread != mMessageThread)
            {
                mMessageThread.Join();
            }

            lock (mConnectionLock)
            {
                CloseActiveConnection();
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Must be called under the connection lock.
        /// </summary>
        private void CloseActiveConnection()
        {
            if (mCurrentRpcClient != null)
            {
                mCurrentRpcClient.Dispose();
                mCurrentRpcClient = null;
            }

            if (!mActiveConnection.Equals(Connection.Empty))
            {
                mActiveConnection.Dispose();
            }

            mActiveConnection = Connection.Empty;
        }

        /// <summary>
        /// The message thread: runs each request's call, then hands its response to the request's
        /// handler. A call that throws gets a response without status. When the client of the
        /// active connection has closed under a request, the broken connection is announced once.
        /// </summary>
        private void ProcessRequests()
        {
            foreach (var request in mRequestQueue.GetConsumingEnumerable())
            {
                Response response;
                try
                {
                    response = request.Call != null ? request.Call() : new Response(null);
                }
                catch (Exception ex)
                {
                    Trace.TraceError("RPC request failed: {0}", ex.Message);
                    response = new Response(null);
                }

                try
                {
                    request.ResponseHandler?.Invoke(response);
                }
                catch (Exception ex)
                {
                    Trace.TraceError("RPC response handler failed: {0}", ex);
                }

                AnnounceIfConnectionBroken();
            }
        }

        private void AnnounceIfConnectionBroken()
        {
            string deviceName;
            lock (mConnectionLock)
            {
                if (mCurrentRpcClient == null || mCurrentRpcClient.IsConnected || mConnectionBrokenSent)
                {
                    return;
                }

                mConnectionBrokenSent = true;
                deviceName = mActiveConnection.DeviceName;
            }

            Messenger.Default.Send(new DeviceConnectionMessage(deviceName, string.Empty, DeviceConnectionType.ConnectionBroken));
        }

        #endregion
    }
}
