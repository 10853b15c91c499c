using Vector.VTP.Control;
using Xunit;

namespace Vector.VTP.ControlPlugin.Tests
{
    /// <summary>
    /// A session with the device of 002's native stand-in (one per process), opened as ControlPlugin.Connect opens it.
    /// </summary>
    internal static class Device
    {
        private static IControlServiceClient sClient;

        public static IControlServiceClient Client
        {
            get
            {
                if (sClient == null)
                {
                    IControlServiceConnection connection;
                    Assert.True(ControlAPI.CreateControlServiceConnection(new INetworkConnectionInfo("127.0.0.1"), out connection).Succeeded);
                    Assert.True(ControlAPI.CreateControlServiceClient(ref connection, out sClient).Succeeded);
                }

                return sClient;
            }
        }
    }
}
