/*
 * Drives the control client through each device job against a single device per process:
 * description, date and time, power and boot modes, log files, network adapters, applications and
 * their installation, channel mapping and client logging. Every test uses the shared client
 * sClient, opened once over USB, so state one test leaves behind is visible to the next, and the
 * tests of the class run one after another. Calls return a VtpResult that is checked through
 * Succeeded. Long jobs start with a progress handler and finish later, and RunToEnd turns that
 * into a blocking wait. Most tests set values and read them back through the matching getter.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Vector.VTP.Control;
using Xunit;

namespace Vector.VTP.Control.Tests
{
    /// <summary>
    /// Each job of 002 through its wrappers and the native stand-in device (libVtpControlApi.so). The device is one per
    /// process, so these tests share one class and run one after another.
    /// </summary>
    public class DeviceJobTests
    {
        /// <summary>
        /// Opened the first time the class is used and never released; the two numbers are the
        /// hardware index and type, as the USB info check shows.
        /// </summary>
        private static readonly IControlServiceClient sClient = Connect(new IUsbConnectionInfo(0, 1));

        /// <summary>
        /// The connection comes first and the client is built from it; the connection is passed by
        /// ref, so CreateControlServiceClient may change that variable, which is not used
        /// afterwards.
        /// </summary>
        private static IControlServiceClient Connect(IConnectionInfo info)
        {
            IControlServiceConnection connection;
            IControlServiceClient client;
            Assert.True(ControlAPI.CreateControlServiceConnection(info, out connection).Succeeded);
            Assert.True(connection.IsConnected());
            Assert.True(ControlAPI.CreateControlServiceClient(ref connection, out client).Succeeded);
            return client;
        }

        /// <summary>Runs a Start… call and waits for its last report (100, or a failure); returns that status.</summary>
        private static VtpResult RunToEnd(Func<ProgressNotificationHandler, VtpResult> start, Action atHundred = null)
        {
            // The handler may be called after start has returned, so the final status is handed
            // back to the test thread through this event.
            var done = new ManualResetEventSlim();
            VtpResult last = null;
            Assert.True(start((progress, status) =>
            {
                // A report counts as the last one at progress 100 or at the first failed status;
                // earlier reports are only passed through.
                if (progress == 100 || !status.Succeeded)
                {
                    // atHundred runs inside the handler before the event is set, so it sees the
                    // job's results as they stand when the job ends, for example the adapter list
                    // the job filled.
                    atHundred?.Invoke();
                    last = status;
                    done.Set();
                }
                return status;
            }).Succeeded);
            // Waits at most 10000 ms, so a job that never reports 100 or a failure makes the test
            // fail instead of hanging.
            Assert.True(done.Wait(10000));
            return last;
        }

        [Fact]
        public void ConnectionInfosOpenASessionThatKeepsItsInfo()
        {
            // Port 50123 is set through the initializer; the opened connection must return an info
            // equal to this one and report ConnectionType.IP.
            var ip = new INetworkConnectionInfo("127.0.0.1") { Port = 50123 };
            IControlServiceConnection connection;
            Assert.True(ControlAPI.CreateControlServiceConnection(ip, out connection).Succeeded);
            Assert.True(connection.GetConnectionInfo().Equals(ip));
            Assert.Equal(ConnectionType.IP, connection.GetConnectionInfo().ConnectionType);
            connection.Release();

            INetworkConnectionInfo host;
            // A hostname info is created empty, given localhost, and must then yield a full client
            // through Connect.
            ControlAPI.CreateHostnameConnectionInfo(out host);
            host.SetHostname("localhost");
            Assert.NotNull(Connect(host));
            var usb = new IUsbConnectionInfo(2, 7);
            // The USB info keeps its constructor values as HwIndex 2 and HwType 7.
            Assert.Equal((2u, 7u), (usb.HwIndex, usb.HwType));
        }

        [Fact]
        public void AConnectionToNoAddressFails()
        {
            INetworkConnectionInfo nowhere;
            // An IP info is left without an address; opening it fails and the out connection is
            // null.
            ControlAPI.CreateIPConnectionInfo(out nowhere);
            IControlServiceConnection connection;
            Assert.False(ControlAPI.CreateControlServiceConnection(nowhere, out connection).Succeeded);
            Assert.Null(connection);
        }

        [Fact]
        public void DeviceDescriptionReadsBackWhatIsSet()
        {
            string description;
            // The text holds a non-ASCII letter and a dash character, so the round trip also shows
            // that the encoding survives.
            Assert.True(sClient.SetDeviceDescription("Bench 7 – Ö").Succeeded);
            Assert.True(sClient.GetDeviceDescription(out description).Succeeded);
            Assert.Equal("Bench 7 – Ö", description);
        }

        [Fact]
        public void DateTimeAndTimeZoneReadBackWhatIsSet()
        {
            // The summer rule adds one hour from the last Sunday of March at 02:00 to the last
            // Sunday of October at 03:00; week 5 in a floating rule means the last such Sunday.
            var rule = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(DateTime.MinValue.Date, DateTime.MaxValue.Date, TimeSpan.FromHours(1),
                TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 3, 5, DayOfWeek.Sunday),
                TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 3, 0, 0), 10, 5, DayOfWeek.Sunday));
            // Base offset is +2 hours; with the rule, summer time is +3 hours, which the July
            // check below reads.
            var zone = TimeZoneInfo.CreateCustomTimeZone("Bench Time", TimeSpan.FromHours(2), "Bench Time", "Bench Time", "Bench Summer Time", new[] { rule });
            var time = new DateTime(2030, 5, 1, 12, 0, 0, DateTimeKind.Utc);
            Assert.True(sClient.SetDateAndTimeInformation(time, zone).Succeeded);

            DateTime utc;
            TimeZoneInfo readZone;
            Assert.True(sClient.GetDateAndTimeInformation(out utc, out readZone).Succeeded);
            // The device clock keeps running, so any reading up to 30 seconds after the set time
            // is accepted.
            Assert.InRange(utc, time, time.AddSeconds(30));
            Assert.Equal(("Bench Time", TimeSpan.FromHours(2), true), (readZone.StandardName, readZone.BaseUtcOffset, readZone.SupportsDaylightSavingTime));
            // 1 July 2030 falls inside the March to October rule, so 2 + 1 = 3 hours; this proves
            // the adjustment rule itself came back, not only the names.
            Assert.Equal(TimeSpan.FromHours(3), readZone.GetUtcOffset(new DateTime(2030, 7, 1)));
        }

        [Fact]
        public void PowerAndBootModesReadBackWhatIsSet()
        {
            bool supported, enabled;
            uint delay;
            VHormState horm;
            // Each setter is followed by its getter; the supported flags are read but not checked.
            Assert.True(sClient.EnableExtendedRealTime().Succeeded);
            sClient.GetExtendedRealTimeInformation(out supported, out enabled);
            Assert.True(enabled);
            Assert.True(sClient.SetPowerDownTimeout(90).Succeeded);
            sClient.GetPowerDownInformation(out supported, out delay);
            Assert.Equal(90u, delay);
            // HORM is enabled and then disabled, so the test ends with it off.
            Assert.True(sClient.EnableHorm().Succeeded);
            sClient.GetHormState(out horm);
            Assert.True(horm.HormEnabled);
            Assert.True(sClient.DisableHorm().Succeeded);
            sClient.GetHormState(out horm);
            Assert.False(horm.HormEnabled);
        }

        [Fact]
        public void LogFilesAreWrittenToTheFileGiven()
        {
            // A fresh temporary .zip path; the test only requires a non-empty file there and then
            // deletes it.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            Assert.True(sClient.GetLogFiles(path).Succeeded);
            Assert.True(new FileInfo(path).Length > 0);
            File.Delete(path);
        }

        [Fact]
        public void NetworkAdapterSettingsAreWrittenAndReadBack()
        {
            VtpNetworkAdapterList adapters = null;
            int countAtHundred = 0;
            // adapters is assigned by the start call but filled by the job, so its size is
            // captured when the last report arrives.
            Assert.True(RunToEnd(handler => sClient.StartGetNetworkAdapterConfiguration(handler, out adapters), () => countAtHundred = adapters.Count()).Succeeded);
            Assert.True(countAtHundred > 0);
            // The first adapter whose interface type is EthernetCSMACD is the one that gets
            // changed.
            INetworkAdapter adapter = adapters.First(a => { VNetworkInterfaceType type; a.GetInterfaceType(out type); return type == VNetworkInterfaceType.EthernetCSMACD; });

            // Address, mask and gateway are passed as packed 32-bit values; only the address is
            // checked afterwards.
            Assert.True(adapter.SetIpv4Config(new VIpv4Config { Ipv4Address = 0x0A01A8C0, Ipv4Netmask = 0x00FFFFFF, Ipv4Gateway = 0x0101A8C0, DhcpEnabled = false }).Succeeded);
            IAdvancedNetworkParameters advanced;
            adapter.GetAdvancedNetworkParameters(out advanced);
            VMtuSize mtu = VMtuSize.Bytes9000;
            Assert.True(advanced.SetMaximumTransmissionUnitSize(ref mtu).Succeeded);
            Assert.True(advanced.EnableInterruptModeration().Succeeded);
            // The adapter object's local changes are sent with
            // StartSetNetworkAdapterConfiguration; the DNS server goes through a separate client
            // call.
            Assert.True(RunToEnd(handler => sClient.StartSetNetworkAdapterConfiguration(adapter, handler)).Succeeded);
            Assert.True(sClient.SetAdapterDnsServer(adapter, 0x0808_0808).Succeeded);

            RunToEnd(handler => sClient.StartGetNetworkAdapterConfiguration(handler, out adapters));
            // The list is read again, and the adapter is matched by description rather than by
            // reference.
            INetworkAdapter again = adapters.First(a => { string text; a.GetDescription(out text); string mine; adapter.GetDescription(out mine); return text == mine; });
            VIpv4Config ip;
            VInterruptModerationState moderation;
            uint dns;
            again.GetIpv4Config(out ip);
            again.GetAdvancedNetworkParameters(out advanced);
            advanced.GetMaximumTransmissionUnitSize(out mtu);
            advanced.GetInterruptModerationState(out moderation);
            sClient.GetAdapterDnsServer(again, out dns);
            // 0x0808_0808 with a digit separator is the same value as 0x08080808u.
            Assert.Equal((0x0A01A8C0u, VMtuSize.Bytes9000, VInterruptModerationState.Enabled, 0x08080808u), (ip.Ipv4Address, mtu, moderation, dns));
        }

        [Fact]
        public void ApplicationsStartStopAndKeepTheirStartOptions()
        {
            IVtpApplication application;
            // Vtp.DataLogger must exist on the device; it is activated before any of its processes
            // are handled.
            Assert.True(sClient.GetApplicationById("Vtp.DataLogger", out application).Succeeded);
            Assert.True(application.Activate().Succeeded);
            VAppProcessInformation process;
            // StopAll runs first so that no process of the application is running before Start,
            // which the list check confirms.
            Assert.True(application.StopAll().Succeeded);
            Assert.DoesNotContain(application.RemoteProcessInformationList, p => p.IsRunning);
            // Start takes an alias and arguments and returns the started process's information,
            // which must name that alias.
            Assert.True(application.Start("logger", "-fast", out process).Succeeded);
            Assert.Equal((true, "logger"), (process.IsRunning, process.Executable.Alias));
            Assert.Contains(application.RemoteProcessInformationList, p => p.IsRunning && p.Executable.Alias == "logger");

            VAppExecutableStartConfiguration options;
            // The current options are read, only AutoStartMode is changed, and they are written
            // back by alias; ListOfAvailableExecutables must then show Manual.
            application.GetStartOptions("logger", out options);
            options.AutoStartMode = VAutostartMode.Manual;
            Assert.True(application.ChangeRemoteStartBehavior("logger", options).Succeeded);
            Assert.Equal(VAutostartMode.Manual, application.ListOfAvailableExecutables.Single(e => e.Alias == "logger").StartOptions.AutoStartMode);
            // Deactivating at the end leaves IsActive false.
            Assert.True(application.Deactivate().Succeeded);
            Assert.False(application.IsActive);
        }

        [Fact]
        public void AnUnknownApplicationIdIsNotFound()
        {
            IVtpApplication application;
            // An unknown id fails, and the out application is null.
            Assert.False(sClient.GetApplicationById("No.Such.Application", out application).Succeeded);
            Assert.Null(application);
        }

        [Fact]
        public void InstallingAPackageAddsTheApplicationAndUninstallingRemovesIt()
        {
            // A temporary file with some content becomes the package's main.exe.
            string source = Path.GetTempFileName();
            File.WriteAllText(source, "payload");
            var setup = new VtpApplicationSetupInfo();
            setup.SetApplicationId("Test.Installed");
            setup.SetDisplayName("Installed by test");
            setup.SetApplicationVersion(new Version(2, 1));
            setup.AddExecutable(new VAppExecutableInformation("main", @"C:\VtpApps\Test.Installed\main.exe", new VAppExecutableStartConfiguration(VAutostartMode.Manual, "", 0)));
            setup.AddRegistryEntry(new VRegistryValue { Root = VRegistryRoot.LocalMachine, Key = @"SOFTWARE\Test", Name = "Mode", Value = "on", Type = VRegistryValueType.String });
            setup.AddSourceFile(source, "main.exe");
            // Installation runs as a job, and the application must be found by its id once the job
            // has finished.
            Assert.True(RunToEnd(handler => sClient.StartInstallAplication(setup, handler)).Succeeded);

            IVtpApplication application;
            Assert.True(sClient.GetApplicationById("Test.Installed", out application).Succeeded);
            Assert.Equal(("Installed by test", new Version(2, 1, 0, 0)), (application.DisplayName, application.ApplicationVersion));
            Assert.Equal("main", application.ListOfAvailableExecutables.Single().Alias);
            Assert.Equal(("Mode", "on"), application.RegistryValueList.Select(r => (r.Name, r.Value)).Single());

            // Uninstall is also a job, started on the application object; afterwards the id is no
            // longer found.
            Assert.True(RunToEnd(handler => application.StartRemoteUninstall(handler)).Succeeded);
            Assert.False(sClient.GetApplicationById("Test.Installed", out application).Succeeded);
            File.Delete(source);
        }

        [Fact]
        public void ChannelMappingAndDriverConfigurationReadBackWhatIsSet()
        {
            IVectorDriverConfiguration driver;
            CommonDrvStruct common;
            Assert.True(sClient.GetVectorDriverConfiguration(out driver).Succeeded);
            Assert.True(driver.GetXlCommonDriverConfig(out common).Succeeded);
            // The sizes and counts from the common configuration are passed by ref into the device
            // and channel reads.
            int deviceSize = (int)common.deviceCfgSizeDll, deviceCount = (int)common.deviceCount;
            int channelSize = (int)common.channelCfgSizeDll, channelCount = (int)common.channelCount;
            DeviceDrvStruct[] devices;
            ChannelDrvStruct[] channels;
            Assert.True(driver.GetXlDeviceDriverConfig(out devices, ref deviceSize, ref deviceCount).Succeeded);
            Assert.True(driver.GetXlChannelDriverConfig(out channels, ref channelSize, ref channelCount).Succeeded);
            // The arrays must have exactly the counts the common configuration reported.
            Assert.Equal((common.deviceCount, common.channelCount), ((uint)devices.Length, (uint)channels.Length));
            Assert.All(devices, d => Assert.False(string.IsNullOrEmpty(d.name)));

            ChannelDrvStruct channel = channels.First(c => c.busType == (uint)VXlBusType.XlBusTypeLin);
            // The owning device is the one whose range from channelStartIndex up to
            // channelStartIndex + channelCount holds the channel; for example, start 4 with count
            // 4 covers indexes 4 to 7.
            DeviceDrvStruct device = devices.Single(d => d.channelStartIndex <= channel.channelIndex && channel.channelIndex < d.channelStartIndex + d.channelCount);
            // Maps application channel 0 of TestApp onto that LIN hardware channel, using the
            // owning device's type and index.
            var assignment = new VAppChannelAssignment { AppName = "TestApp", BusType = VXlBusType.XlBusTypeLin, AppChannelIdx = 0, HwType = (VXlHwType)device.hwType, HwIndex = device.hwIndex, HwChannel = channel.hwChannel };
            Assert.True(sClient.SetAppChannelAssignment(assignment).Succeeded);
            VtpAppChannelAssignmentList assignments;
            Assert.True(sClient.GetAppChannelAssignments(out assignments).Succeeded);
            Assert.Contains(assignments, a => a.AppName == "TestApp" && a.BusType == VXlBusType.XlBusTypeLin && a.HwChannel == channel.hwChannel);
            // The driver-side list for the channel index must show the same assignment.
            Assert.True(driver.GetAppChannelAssignments(channel.channelIndex, out assignments).Succeeded);
            Assert.Contains(assignments, a => a.AppName == "TestApp");

            string exported;
            // The exported text must contain the application name and import again without error.
            Assert.True(sClient.ExportAppChannelAssignments(out exported).Succeeded);
            Assert.Contains("TestApp", exported);
            Assert.True(sClient.ImportAppChannelAssignments(exported).Succeeded);
            Assert.True(sClient.SetDriverSyncState(true).Succeeded);
            bool sync;
            sClient.GetDriverSyncState(out sync);
            Assert.True(sync);
            string name;
            // A static lookup of a hardware name that does not go through the session.
            Assert.True(ControlAPI.GetXlHardwareName(VHardwareType.VN89XX, VXlHwType.Virtual_Ctrl, out name).Succeeded);
            Assert.False(string.IsNullOrEmpty(name));
        }

        [Fact]
        public void ClientLoggerSettingsReadBackWhatIsSet()
        {
            VFileLoggerConfig file;
            VDebuggerLoggerConfig debugger;
            // Client logger settings are set through static ControlAPI calls; each level and
            // components value must read back unchanged.
            Assert.True(ControlAPI.SetFileLoggerConfigurationClient(new VFileLoggerConfig { Level = VLogLevel.Debug, Components = 5 }).Succeeded);
            Assert.True(ControlAPI.SetDebuggerLoggerConfigurationClient(new VDebuggerLoggerConfig { Level = VLogLevel.Warning, Components = 9 }).Succeeded);
            ControlAPI.GetFileLoggerConfigurationClient(out file);
            ControlAPI.GetDebuggerLoggerConfigurationClient(out debugger);
            Assert.Equal((VLogLevel.Debug, 5u, VLogLevel.Warning, 9u), (file.Level, file.Components, debugger.Level, debugger.Components));
        }
    }
}
