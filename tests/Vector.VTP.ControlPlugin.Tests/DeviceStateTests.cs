/*
 * Checks that DeviceStateService combines the platform service's connection and admin-lock state
 * with the HORM service's fast-boot state, and pushes each combined result to the registered
 * listeners. The listener records every state it is pushed, and the test polls it for the expected
 * one, because notifications arrive only after the device answers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.Services;
using Xunit;

namespace Vector.VTP.ControlPlugin.Tests
{
    public class DeviceStateTests
    {
        private class Listener : IDeviceStateListener
        {
            public readonly List<DeviceState> States = new List<DeviceState>();

            public void DeviceStateChanged(DeviceState deviceState)
            {
                // Notifications can arrive on a thread other than the polling test's, so both
                // sides lock the list.
                lock (States) { States.Add(deviceState); }
            }

            public DeviceState WaitFor(System.Func<DeviceState, bool> condition)
            {
                // Polls 200 times at 50 ms, about ten seconds, and returns the newest recorded
                // state that matches, or fails the test if none does. The return after Assert.Fail
                // is there only for the compiler.
                for (var i = 0; i < 200; i++)
                {
                    lock (States)
                    {
                        var match = States.LastOrDefault(condition);
                        if (match != null) { return match; }
                    }
                    Thread.Sleep(50);
                }
                Assert.Fail("device state not reached");
                return null;
            }
        }

        [Fact]
        public void ListenersLearnTheConnectionAndTheFastBootMode()
        {
            using (var session = new ServiceSession())
            {
                var platform = new PlatformManagerService(session.Manager);
                var horm = new EwfHormManagerService();
                var stateService = new DeviceStateService(platform, horm);
                var listener = new Listener();
                stateService.RegisterView(listener);

                // a new connection announces the proxies again; the state service then reads the lock state
                session.Manager.SetActiveConnection(Services.Models.ConnectionFactory.CreateTcpConnection(session.DeviceName, "127.0.0.1", 2810));
                listener.WaitFor(s => s.ConnectionEstablished && !s.AdminAccessUnlocked);

                horm.UpdateHormState(HormState(true));
                // With an always-true condition, WaitFor returns the newest state already
                // recorded, so this expects UpdateHormState to have notified the listener before
                // it returns.
                Assert.Equal(DeviceMode.FastBoot, listener.WaitFor(s => true).DeviceMode);
                horm.UpdateHormState(HormState(false));
                Assert.Equal(DeviceMode.Configuration, listener.WaitFor(s => true).DeviceMode);

                session.Manager.ResetActiveConnection();
                listener.WaitFor(s => !s.ConnectionEstablished);
            }
        }

        /// <summary>The HORM state as the device of 002's stand-in reports it after it was switched.</summary>
        private static VHormState HormState(bool enabled)
        {
            // The device is switched first and its state is read back afterwards, so the value
            // given to UpdateHormState is what the device reports.
            Assert.True((enabled ? Device.Client.EnableHorm() : Device.Client.DisableHorm()).Succeeded);
            VHormState state;
            Assert.True(Device.Client.GetHormState(out state).Succeeded);
            return state;
        }
    }
}
