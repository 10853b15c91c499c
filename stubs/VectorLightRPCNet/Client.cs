// Stand-in for the host platform's RPC client layer (namespace Vector.VTP.Core.VectorLightRPC);
// not the real RPC. A Client opens one connection of an ORB to an endpoint; a Request pairs the
// call that runs on the connection's message thread with the handler of its Response.
namespace Vector.VTP.Core.VectorLightRPC
{
    using System;
    using VectorLightRPCNet;

    /// <summary>
    /// An open RPC connection: the broker and the handle that proxies are created on.
    /// </summary>
    public interface IClient
    {
        ORB OrbObject { get; }

        uint ConnectionHandle { get; }
    }

    /// <summary>
    /// RPC client for one endpoint. Connects when created; Dispose closes the connection.
    /// </summary>
    public class Client : IClient, IDisposable
    {
        public Client(string endpoint)
        {
            OrbObject = new ORB();
            uint handle;
            if (OrbObject.Connect(endpoint, out handle) == 0)
            {
                ConnectionHandle = handle;
            }
        }

        public ORB OrbObject { get; private set; }

        public uint ConnectionHandle { get; private set; }

        public bool IsConnected
        {
            get { return OrbObject.IsConnected(ConnectionHandle); }
        }

        public void Dispose()
        {
            OrbObject.Disconnect(ConnectionHandle);
        }
    }

    /// <summary>
    /// A queued RPC request: Call runs on the message thread, ResponseHandler then gets its result.
    /// </summary>
    public class Request
    {
        public Request(Func<Response> call, Action<Response> responseHandler)
        {
            Call = call;
            ResponseHandler = responseHandler;
        }

        public Func<Response> Call { get; private set; }

        public Action<Response> ResponseHandler { get; private set; }
    }

    /// <summary>
    /// Result of a request: the status of the call (null when no call was made) and its data.
    /// </summary>
    public class Response
    {
        public Response(int? statusCode) : this(statusCode, null)
        {
        }

        public Response(int? statusCode, object data)
        {
            StatusCode = statusCode;
            Data = data;
        }

        public int? StatusCode { get; private set; }

        public object Data { get; private set; }
    }
}
