namespace Vector.VTP.ControlPlugin.Design
{
#if DEBUG
    using System.Collections.Generic;
    using Vector.VTP.Core.Logging.Logger;
    using Vector.VTP.ControlPlugin.Properties;
    using Vector.VTP.Core.VectorLightRPC;
    using Services;
    using Services.Models;

    /// <summary>
    /// A test connection manager.
    /// </summary>
    internal class DesignConnectionManager : IConnectionManager
    {
        /// <summary>
        /// Gets a value indicating whether this <see cref="DesignConnectionManager" /> is connected.
        /// </summary>
        /// <value><c>true</c> if connected.; otherwise, <c>false</c>.</value>
        public bool Connected
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the current RPC client.
        /// </summary>
        /// <value>The current RPC client.</value>
        public IClient CurrentRpcClient
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the available connections.
        /// </summary>
        /// <value>The available connections.</value>
        public List<Connection> AvailableConnections
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the active connection.
        /// </summary>
        /// <value>The active connection.</value>
        public Connection ActiveConnection
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>The logger.</value>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Sets the active connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public void SetActiveConnection(Connection connection)
        {
        }

        /// <summary>
        /// Resets the active connection.
        /// </summary>
        public void ResetActiveConnection()
        {
        }

        /// <summary>
        /// Adds the connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public void AddConnection(Connection connection)
        {
        }

        /// <summary>
        /// Removes the connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public void RemoveConnection(Connection connection)
        {
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
        }

        /// <summary>
        /// Adds the request to message queue.
        /// </summary>
        /// <param name="request">The request.</param>
        public void AddRequestToMessageQueue(Request request)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DesignConnectionManager" /> class.
        /// </summary>
        public DesignConnectionManager()
        {
            this.Connected = true;
            var connectionInfo = new Control.IUsbConnectionInfo(0, 0x2D);
            this.AvailableConnections = new List<Connection>()
            {
                new UsbConnection(Resources.DefaultUsbDeviceName, connectionInfo)
            };
        }
    }
#endif
}
