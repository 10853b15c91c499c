// Stand-in for the RPC library's object request broker, its servant proxies and version record
// (namespace VectorLightRPCNet); not the real RPC transport. Connections are kept in memory: an
// endpoint is any name, and every proxy opened on the same endpoint reaches the same device.
namespace VectorLightRPCNet
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Object request broker: opens connections to endpoints and hands out their handles.
    /// </summary>
    public class ORB
    {
        #region fields

        private readonly Dictionary<uint, string> mEndpoints = new Dictionary<uint, string>();
        private uint mNextHandle = 1;

        #endregion

        /// <summary>
        /// Opens a connection to the endpoint. Returns 0 and a non-zero handle on success.
        /// </summary>
        public int Connect(string endpoint, out uint connectionHandle)
        {
            connectionHandle = 0;
            if (string.IsNullOrEmpty(endpoint)) { return -1; }

            lock (mEndpoints)
            {
                connectionHandle = mNextHandle++;
                mEndpoints[connectionHandle] = endpoint;
            }

            return 0;
        }

        /// <summary>
        /// Closes the connection; proxies opened on it stop reaching their service.
        /// </summary>
        public void Disconnect(uint connectionHandle)
        {
            lock (mEndpoints)
            {
                mEndpoints.Remove(connectionHandle);
            }
        }

        public bool IsConnected(uint connectionHandle)
        {
            return GetEndpoint(connectionHandle) != null;
        }

        /// <summary>
        /// The endpoint of an open connection, or null.
        /// </summary>
        public string GetEndpoint(uint connectionHandle)
        {
            lock (mEndpoints)
            {
                string endpoint;
                return mEndpoints.TryGetValue(connectionHandle, out endpoint) ? endpoint : null;
            }
        }
    }

    /// <summary>
    /// Client side of one remote service object on one connection.
    /// </summary>
    public abstract class ServantProxy : IDisposable
    {
        /// <summary>
        /// Status a call returns when its connection is closed or the proxy is disposed.
        /// </summary>
        public const int ConnectionClosed = -1;

        private ORB mOrb;
        private uint mConnectionHandle;

        protected ServantProxy(ORB orb, uint connectionHandle)
        {
            mOrb = orb;
            mConnectionHandle = connectionHandle;
        }

        /// <summary>
        /// True while the proxy is not disposed and its connection is open.
        /// </summary>
        protected bool Reachable
        {
            get { return mOrb != null && mOrb.IsConnected(mConnectionHandle); }
        }

        protected string Endpoint
        {
            get { return mOrb != null ? mOrb.GetEndpoint(mConnectionHandle) : null; }
        }

        public void Dispose()
        {
            mOrb = null;
        }
    }

    /// <summary>
    /// Version of the interface a service exports.
    /// </summary>
    public class Version
    {
        public Version(int major, int minor)
        {
            Major = major;
            Minor = minor;
        }

        public int Major { get; private set; }

        public int Minor { get; private set; }
    }
}
