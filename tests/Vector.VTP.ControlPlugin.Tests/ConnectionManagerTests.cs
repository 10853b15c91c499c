/*
 * Checks that ConnectionManager announces connection changes through the MVVM Light messenger and
 * runs queued requests one after another on a thread of its own. Each Request pairs a call with a
 * handler that receives the call's Response, and the handler runs even when the call throws. A TCP
 * connection made from a host name must keep the port it was given.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Vector.VTP.ControlPlugin.Messages;
using Vector.VTP.ControlPlugin.Services;
using Vector.VTP.ControlPlugin.Services.Models;
using Vector.VTP.Core.VectorLightRPC;
using Xunit;

namespace Vector.VTP.ControlPlugin.Tests
{
    public class ConnectionManagerTests
    {
        [Fact]
        public void AnnouncesTheConnectionAndRunsQueuedRequestsInOrderOnItsOwnThread()
        {
            // Resetting the default messenger drops registrations left by other tests, so only
            // this test's announcements are counted; the messenger is reset again at the end.
            Messenger.Reset();
            var announced = new List<(string, DeviceConnectionType)>();
            Messenger.Default.Register<DeviceConnectionMessage>(this, m => announced.Add((m.Device, m.DeviceConnectionType)));
            using (var manager = new ConnectionManager())
            {
                Assert.False(manager.Connected);
                manager.SetActiveConnection(ConnectionFactory.CreateUsbConnection("VN8900-A", 45, 0));
                Assert.True(manager.Connected);
                Assert.Equal("VN8900-A", manager.ActiveConnection.DeviceName);
                Assert.NotEqual(0u, manager.CurrentRpcClient.ConnectionHandle);

                var order = new List<string>();
                var callerThread = Thread.CurrentThread.ManagedThreadId;
                var done = new ManualResetEventSlim();
                // The response carries the id of the thread the call ran on, so the handler can
                // tell whether it ran on the test's thread.
                manager.AddRequestToMessageQueue(new Request(() => { order.Add("call 1"); return new Response(0, Thread.CurrentThread.ManagedThreadId); },
                    response => order.Add("handler 1 on " + (((int)response.Data) == callerThread ? "caller" : "own thread"))));
                // The call that throws still reaches its handler, which gets a response whose
                // StatusCode is null.
                manager.AddRequestToMessageQueue(new Request(() => throw new InvalidOperationException("call fails"),
                    response => order.Add("handler 2 status " + (response.StatusCode?.ToString() ?? "none"))));
                // The third request only signals completion. Requests run in order, so both
                // earlier handlers have finished by then and the order list can be read without a
                // lock.
                manager.AddRequestToMessageQueue(new Request(() => new Response(0), response => done.Set()));
                Assert.True(done.Wait(10000));
                Assert.Equal(new[] { "call 1", "handler 1 on own thread", "handler 2 status none" }, order);

                manager.ResetActiveConnection();
                Assert.False(manager.Connected);
                Assert.Null(manager.CurrentRpcClient);
            }

            // Exactly two messages arrive across the reset and the disposal: one when the
            // connection was set and one broken notice.
            Assert.Equal(new[] { ("VN8900-A", DeviceConnectionType.ActiveConnectionChanged), ("VN8900-A", DeviceConnectionType.ConnectionBroken) }, announced);
            Messenger.Reset();
        }

        [Fact]
        public void ATcpConnectionByHostNameKeepsItsPort()
        {
            using (var connection = ConnectionFactory.CreateTcpConnection("VN8900-A", "localhost", 5000))
            {
                Assert.Equal(5000, ((Vector.VTP.Control.INetworkConnectionInfo)connection.Info).Port);
            }
        }
    }
}
