/*
 * Declares what callers use of the device connection: whether one is up, the RPC client in use,
 * setting or resetting the active connection, queueing a request, and a settable logger.
 */
namespace Vector.VTP.ControlPlugin.Services
{
    using Vector.VTP.ControlPlugin.Services.Models;
    using Vector.VTP.Core.Logging.Logger;
    using Vector.VTP.Core.VectorLightRPC;

    /// <summary>
    /// Manages the connection to the device.
    /// </summary>
    public interface IConnectionManager
    {
        bool Connected { get; }

        IClient CurrentRpcClient { get; }

        void SetActiveConnection(Connection connection);

        void ResetActiveConnection();

        Connection ActiveConnection { get; }

        void AddRequestToMessageQueue(Request request);

        ILogger Logger { get; set; }
    }
}
