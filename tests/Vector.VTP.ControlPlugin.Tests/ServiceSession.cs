using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using Vector.VTP.ControlPlugin.Services;
using Vector.VTP.ControlPlugin.Services.Models;
using Xunit;

namespace Vector.VTP.ControlPlugin.Tests
{
    /// <summary>
    /// A connection manager with an active connection to a fresh device of the RPC stand-in, as
    /// ControlPlugin.SetActiveVN88CoreConnection makes it; services created on it get their proxies
    /// before any later request runs.
    /// </summary>
    internal sealed class ServiceSession : IDisposable
    {
        public ServiceSession()
        {
            Messenger.Reset();
            DeviceName = "device-" + Guid.NewGuid().ToString("N");
            Manager = new ConnectionManager();
            Manager.SetActiveConnection(ConnectionFactory.CreateTcpConnection(DeviceName, "127.0.0.1", 2810));
        }

        public string DeviceName { get; }

        public ConnectionManager Manager { get; }

        public void Dispose()
        {
            Manager.Dispose();
            Messenger.Reset();
        }

        public static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (var c in text) { secure.AppendChar(c); }
            return secure;
        }

        /// <summary>Waits for a service callback and returns its status.</summary>
        public static int? Await(Action<ServiceCallback> call)
        {
            var done = new TaskCompletionSource<int?>();
            call(status => done.SetResult(status));
            Assert.True(done.Task.Wait(10000), "no callback");
            return done.Task.Result;
        }

        /// <summary>Waits for a service callback with a result and returns both.</summary>
        public static (int? Status, T Result) Await<T>(Action<ServiceCallback<T>> call)
        {
            var done = new TaskCompletionSource<(int?, T)>();
            call((status, result) => done.SetResult((status, result)));
            Assert.True(done.Task.Wait(10000), "no callback");
            return done.Task.Result;
        }
    }
}
