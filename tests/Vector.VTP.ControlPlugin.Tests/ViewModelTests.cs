/*
 * Tests view model logic without any WPF window: each test builds a view model, drives it through
 * its properties and commands, and checks the outcome against the device that Device.Client reads
 * and writes. RegisterServices resets the UI dispatcher and the process-wide SimpleIoc container,
 * then registers services over a ServiceSession's connection manager, so view models resolved
 * afterwards use that session. The network and device settings tests open a session and call
 * RegisterServices before they create their view model. The channel mapping test only resets the
 * container. The application settings test uses neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.Services;
using Vector.VTP.ControlPlugin.Services.Models;
using Vector.VTP.ControlPlugin.ViewModels;
using Xunit;

namespace Vector.VTP.ControlPlugin.Tests
{
    /// <summary>
    /// The view models' logic that runs without WPF types, over the RPC stand-in and 002's stand-in device.
    /// </summary>
    public class ViewModelTests
    {
        /// <summary>
        /// Every dialog method returns null, so no dialog opens while a test runs and no file path
        /// is ever chosen.
        /// </summary>
        private class NoFileDialogs : IFileIOService
        {
            public string OpenFileLoadDialog(string defaultPath, string fileExtension, string filter) { return null; }
            public string OpenFileLoadDialog(FileLoadSettings settings) { return null; }
            public string OpenFileSaveDialog(string defaultPath, string fileExtension, string filter) { return null; }
        }

        /// <summary>Registers the run-time services of the locator for one session, as ViewModelLocator does.</summary>
        private static PlatformManagerService RegisterServices(ServiceSession session)
        {
            // the view models post to the UI dispatcher: make it this test's thread, whichever thread ran a test before
            DispatcherHelper.Reset();
            DispatcherHelper.Initialize();
            // Clearing the shared container means each registration below is the only one for its
            // type, and no instance built for an earlier test's session is handed out again.
            SimpleIoc.Default.Reset();
            // Code that resolves services through ServiceLocator.Current now reaches this
            // container.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // The same platform instance is registered and returned, so the test's own calls and
            // the view models' calls go to one object over one connection.
            var platform = new PlatformManagerService(session.Manager);
            // Factory registrations hand out the session's existing objects; the type-only
            // registrations below let SimpleIoc construct those services when they are first
            // requested.
            SimpleIoc.Default.Register<IConnectionManager>(() => session.Manager);
            SimpleIoc.Default.Register<IPlatformManagerService>(() => platform);
            SimpleIoc.Default.Register<IWiFiManagerService, WiFiManagerService>();
            SimpleIoc.Default.Register<IEthernetManagerService, EthernetManagerService>();
            SimpleIoc.Default.Register<IEwfHormManagerService, EwfHormManagerService>();
            SimpleIoc.Default.Register<IDeviceStateService, DeviceStateService>();
            SimpleIoc.Default.Register<IFileIOService>(() => new NoFileDialogs());
            // Registering the concrete view model lets GetInstance build it from the registrations
            // above.
            SimpleIoc.Default.Register<NetworkSettingsViewModel>();
            return platform;
        }

        [Fact]
        public void NetworkSettingsShowTheDeviceAdapterAndWriteEditedAddressesToIt()
        {
            using (var session = new ServiceSession())
            {
                RegisterServices(session);
                // Resolved only after RegisterServices, so its dependencies come from this
                // session.
                var viewModel = SimpleIoc.Default.GetInstance<NetworkSettingsViewModel>();
                viewModel.SetAdapters(ReadAdapters(), new List<uint> { 0, 0 });
                Assert.Equal(("Ethernet", "192.168.0.10", "255.255.255.0", false), (viewModel.SelectedNetworkAdapter.Description, viewModel.SelectedIpAddress, viewModel.SelectedSubnetMask, viewModel.SelectedDhcp));
                // Apply stays disabled until a field differs from the values read from the
                // adapter.
                Assert.False(viewModel.ApplySettingsCommand.CanExecute(null));

                viewModel.SelectedIpAddress = "192.168.0.77";
                Assert.True(viewModel.ApplySettingsCommand.CanExecute(null));
                var raised = new List<string>();
                viewModel.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
                // Apply writes nothing to the device itself; it only raises a property change that
                // the hosting plugin acts on, which the steps below reproduce.
                viewModel.ApplySettingsCommand.Execute(null);
                Assert.Contains("AdapterSettings", raised);

                // what ControlPlugin does on "AdapterSettings": the selected adapter's configuration goes to the device
                var done = new ManualResetEventSlim();
                // The progress callback hands the status back unchanged and signals completion
                // once progress reaches 100.
                Assert.True(Device.Client.StartSetNetworkAdapterConfiguration(viewModel.SelectedNetworkAdapter, (progress, status) => { if (progress == 100) { done.Set(); } return status; }).Succeeded);
                Assert.True(done.Wait(10000));
                // Reading the adapters again proves the device kept the edited address, not just
                // the view model.
                viewModel.SetAdapters(ReadAdapters(), new List<uint> { 0, 0 });
                Assert.Equal("192.168.0.77", viewModel.SelectedIpAddress);

                // The original address is written back so that the initial-value assertion still
                // holds for any later read of the same device.
                viewModel.SelectedIpAddress = "192.168.0.10";
                viewModel.ApplySettingsCommand.Execute(null);
                done.Reset();
                Device.Client.StartSetNetworkAdapterConfiguration(viewModel.SelectedNetworkAdapter, (progress, status) => { if (progress == 100) { done.Set(); } return status; });
                Assert.True(done.Wait(10000));
            }
        }

        [Fact]
        public void DeviceSettingsUnlockAdminAccessSetTheAccessMaskAndLockAgain()
        {
            using (var session = new ServiceSession())
            {
                var platform = RegisterServices(session);
                // An empty old password followed by "secret" gives the device an admin password to
                // unlock with.
                ServiceSession.Await(cb => platform.ChangeAdminPassword(string.Empty, "secret", cb));
                var viewModel = new DeviceSettingsViewModel();
                // the view model learns that a password is set once its first device state has arrived
                ServiceSession.Await<bool>(platform.IsAdminPasswordSet);

                // The command takes a secure password to unlock; the same command with null locks
                // again.
                viewModel.UnlockAdminAccessCommand.Execute(ServiceSession.Secure("secret"));
                // The unlock result arrives through callbacks, so the test polls instead of
                // asserting at once.
                WaitUntil(() => viewModel.AdminAccessUnlocked);
                // Setting the property while unlocked writes the access mask; reading it back
                // shows only the wireless flag changed, with the mobile flag still false.
                viewModel.WiFiEnabled = true;
                var mask = ServiceSession.Await<VTPModule.AccessMask>(cb => platform.GetAccessMask(cb)).Result;
                Assert.Equal((true, false), (mask.WiFi, mask.Mobile));

                viewModel.UnlockAdminAccessCommand.Execute(null);
                // Locking also clears the wireless flag the view model shows.
                WaitUntil(() => !viewModel.AdminAccessUnlocked && !viewModel.WiFiEnabled);
                // Status 0 with false: the device itself reports that admin access is locked
                // again.
                Assert.Equal((0, false), ServiceSession.Await<bool>(platform.IsAdminAccessUnlocked));
            }
        }

        private static void WaitUntil(Func<bool> condition)
        {
            // Polls at most 200 times at 50 ms, about ten seconds, and stops early once the
            // condition holds; the final assert re-checks the condition so a timeout fails the
            // test.
            for (var i = 0; i < 200 && !condition(); i++) { Thread.Sleep(50); }
            Assert.True(condition());
        }

        private static List<INetworkAdapter> ReadAdapters()
        {
            var done = new ManualResetEventSlim();
            VtpNetworkAdapterList adapters;
            // The list comes back through the out parameter and is copied only after progress has
            // reached 100.
            Assert.True(Device.Client.StartGetNetworkAdapterConfiguration((progress, status) => { if (progress == 100) { done.Set(); } return status; }, out adapters).Succeeded);
            Assert.True(done.Wait(10000));
            return adapters.ToList();
        }

        [Fact]
        public void ApplicationSettingsHandTheSelectedApplicationToThePluginAndKeepTheSelection()
        {
            var viewModel = new ApplicationSettingsViewModel();
            var requests = new List<string>();
            // Each handler logs its sender's Id, so the test can check that commands forward the
            // selected application as the sender.
            viewModel.EnableOrDisableApplicationHandler += (s, e) => requests.Add("toggle " + ((ApplicationFacade)s).Id);
            viewModel.StartOrStopApplicationHandler += (s, e) => requests.Add("start/stop " + ((ApplicationFacade)s).Id);
            viewModel.RemoveApplicationHandler += (s, e) => requests.Add("remove " + ((ApplicationFacade)s).Id);
            viewModel.SelectedExecutableChangedHandler += (s, e) => requests.Add("executable " + ((ApplicationFacade)s).SelectedExecutable);

            viewModel.Applications = ReadApplications(viewModel);
            // Commands stay disabled until an application is selected.
            Assert.False(viewModel.EnableOrDisableApplicationCommand.CanExecute(null));
            viewModel.SelectedApplication = viewModel.Applications.Single(a => a.Id == "Vtp.DataLogger");
            Assert.Equal(("Running", "Disable", "Stop"), (viewModel.SelectedApplication.Status, viewModel.SelectedApplication.EnableOrDisableLabel, viewModel.SelectedApplication.StartOrStopLabel));

            viewModel.EnableOrDisableApplicationCommand.Execute(null);
            viewModel.StartOrStopApplicationCommand.Execute(null);
            viewModel.RemoveApplicationCommand.Execute(null);
            // A changed executable only raises the handler; the device keeps its running
            // executable.
            viewModel.SelectedApplication.SelectedExecutable = "other";
            Assert.Equal(new[] { "toggle Vtp.DataLogger", "start/stop Vtp.DataLogger", "remove Vtp.DataLogger", "executable other" }, requests);

            viewModel.ShowDownloadProgress = true;
            // While a download is shown, neither adding nor removing is allowed.
            Assert.False(viewModel.AddApplicationCommand.CanExecute(null) || viewModel.RemoveApplicationCommand.CanExecute(null));
            viewModel.ShowDownloadProgress = false;

            // A fresh list replaces every facade; the selection is restored by Id, and the
            // executable is the one the device reports as running, not "other".
            viewModel.Applications = ReadApplications(viewModel);
            Assert.Equal("Vtp.DataLogger", viewModel.SelectedApplication.Id);
            Assert.Equal("logger", viewModel.SelectedApplication.SelectedExecutable);
        }

        /// <summary>The visible applications of the device, as ControlPlugin.UpdateApplications lists them.</summary>
        private static List<ApplicationFacade> ReadApplications(ApplicationSettingsViewModel owner)
        {
            VtpApplicationList applications;
            Assert.True(Device.Client.GetListOfInstalledApplications(out applications).Succeeded);
            // Hidden applications are left out.
            return applications.Where(a => !a.IsHidden).Select(a =>
            {
                // Aliases of the running executables: any entry marks the application as running,
                // and the running alias becomes the selected executable.
                var running = a.RemoteProcessInformationList.Where(p => p.IsRunning).Select(p => p.Executable.Alias).ToList();
                return new ApplicationFacade(owner, a.ApplicationId, a.DisplayName, a.ApplicationVersion, a.IsActive, running.Any(), a.IsExclusive,
                    a.AppInstallPartition == VInstallationPartition.User, a.PluginInformation.Exists, a.ListOfAvailableExecutables, running.SingleOrNull());
            }).ToList();
        }

        [Fact]
        public void ChannelMappingAssignsCanOntoACanChannelWithoutWarningAndKeepsADeletedAssignmentDeletedAfterApply()
        {
            // WPF registers the pack scheme of the tree's images; Mono has no WPF
            if (!UriParser.IsKnownScheme("pack")) { UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1); }
            // no window service: the wrong-bus warning, which asks it, would end the test
            SimpleIoc.Default.Reset();
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            var viewModel = new ChannelMappingViewModel { ControlServiceClient = Device.Client };
            // Loads the tree and the assignment list from the device.
            viewModel.GetApplicationConfig();
            var channels = viewModel.NodeList.Single().TreeNodeChildren.Cast<ChannelNode>().ToList();
            // CANoe CAN 1, as the list holds it after each refresh
            Func<AssignmentNode> canoeCan1 = () => viewModel.AssignmentList.Single(a => a.ApplicationName == "CANoe" && a.BusType == VXlBusType.XlBusTypeCan && a.AssignmentNumber == 1);

            viewModel.AppChannelEntryUpdate(channels[1], canoeCan1());
            // Writes the mapping and reloads it, so the next lookup reads the device's answer.
            viewModel.SetApplicationConfig();
            var assigned = canoeCan1();
            Assert.Equal(channels[1].Index, assigned.ParentChannel.Index);

            // The delete handler works on the selected tree item.
            viewModel.SelectedItemTreeView = assigned;
            // the tree's "Delete" menu item (its handler names WPF's RoutedEventArgs, which the test cannot name)
            typeof(ChannelMappingViewModel).GetMethod("DeleteSingleAppChannelEntry_Click").Invoke(viewModel, new object[] { null, null });
            viewModel.SetApplicationConfig();
            // After another apply the assignment is still unassigned, and the tree still has its
            // single root.
            Assert.Null(canoeCan1().ParentChannel);
            Assert.Single(viewModel.NodeList);
        }
    }
}
