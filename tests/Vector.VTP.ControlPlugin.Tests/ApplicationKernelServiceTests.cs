/*
 * Installs a package end to end. A temporary zip holding config.xml and a files folder goes to
 * ApplicationKernelService.AddApplication, which either reports an error string or hands a setup
 * info to its callback. The test device installs that setup info, with progress mapped through
 * HandleApplicationInstallProgress until it reaches 100, and the installed application is then
 * read back and uninstalled. A broken package must yield its own resource message without starting
 * an install. A package whose application is already listed is installed only if the confirmation
 * callback returns true.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zip;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.Properties;
using Vector.VTP.ControlPlugin.Services;
using Vector.VTP.ControlPlugin.ViewModels;
using Xunit;

namespace Vector.VTP.ControlPlugin.Tests
{
    /// <summary>
    /// Installing a .vtpapp package: ApplicationKernelService reads it into a setup info, which the
    /// device of 002's stand-in installs, as ControlPlugin.AddApplication does.
    /// </summary>
    public class ApplicationKernelServiceTests
    {
        /// <summary>
        /// Describes one application with two executables. The second leaves out CmdLineArgs and
        /// RestartOn, so reading must accept missing optional elements. The Name element becomes
        /// the id that is looked up after installation.
        /// </summary>
        private const string cConfig = @"<?xml version=""1.0"" encoding=""utf-8""?>"
            + "<ApplicationConfig><Name>TestLogger</Name><DisplayName>Test logger</DisplayName><Version>1.2.3</Version>"
            + @"<Executables><Executable><Alias>logger</Alias><ExecPath>bin\logger.exe</ExecPath><CmdLineArgs>-v</CmdLineArgs><RestartOn>1</RestartOn><AutostartMode>OnAppActivate</AutostartMode></Executable>"
            + @"<Executable><Alias>viewer</Alias><ExecPath>bin\viewer.exe</ExecPath><AutostartMode>Manual</AutostartMode></Executable></Executables>"
            + @"<InstallPartition>User</InstallPartition><Exclusive>false</Exclusive><InstallationFolder>Apps\MyApps</InstallationFolder></ApplicationConfig>";

        /// <summary>Makes a package: a zip with config.xml and the files folder.</summary>
        private static string MakePackage(string config, bool withFiles = true)
        {
            // A GUID file name keeps packages from repeated or parallel runs apart, and each
            // caller deletes its file itself.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".vtpapp");
            using (var zip = new ZipFile())
            {
                // A null config leaves config.xml out, and withFiles false drops the files/
                // entries; the rejection test uses that second case to trigger the file-content
                // error.
                if (config != null) { zip.AddEntry("config.xml", config); }
                if (withFiles)
                {
                    zip.AddEntry("files/bin/logger.exe", "logger");
                    zip.AddEntry("files/bin/viewer.exe", "viewer");
                }
                zip.Save(path);
            }
            return path;
        }

        [Fact]
        public void APackageIsReadIntoASetupInfoThatTheDeviceInstalls()
        {
            var package = MakePackage(cConfig);
            var service = new ApplicationKernelService(new List<ApplicationFacade>());
            VtpApplicationSetupInfo setupInfo = null;
            string error;
            // The first callback receives the setup info once the package is accepted. The second
            // callback asks whether to replace an installed application, and it has nothing to ask
            // here because the installed list is empty.
            service.AddApplication(package, info => setupInfo = info, (app, config) => true, out error);
            Assert.Equal(string.Empty, error);
            Assert.NotNull(setupInfo);

            var finished = new ManualResetEventSlim();
            ushort last = 0;
            // The progress callback passes its status straight back. It sets the event at 100
            // percent or at the first failed status, so a failure does not leave the wait running
            // until its timeout.
            Assert.True(Device.Client.StartInstallAplication(setupInfo, (progress, status) =>
            {
                last = service.HandleApplicationInstallProgress(progress);
                if (last == 100 || !status.Succeeded) { finished.Set(); }
                return status;
            }).Succeeded);
            // The install may take up to ten seconds, and last must then be exactly 100, so a
            // failure that set the event early still fails the test.
            Assert.True(finished.Wait(10000));
            Assert.Equal(100, last);

            IVtpApplication application;
            Assert.True(Device.Client.GetApplicationById("TestLogger", out application).Succeeded);
            // The three-part version in config.xml reads back as a four-part Version whose
            // revision is 0.
            Assert.Equal(("Test logger", new Version(1, 2, 3, 0), VInstallationPartition.User, false),
                (application.DisplayName, application.ApplicationVersion, (VInstallationPartition)application.AppInstallPartition, application.IsExclusive));
            var logger = application.ListOfAvailableExecutables.Single(e => e.Alias == "logger");
            Assert.Equal((@"bin\logger.exe", "-v", VAutostartMode.OnAppActivate), (logger.ExecPath, logger.StartOptions.CmdLineArgs, logger.StartOptions.AutoStartMode));
            Assert.Equal(VAutostartMode.Manual, application.ListOfAvailableExecutables.Single(e => e.Alias == "viewer").StartOptions.AutoStartMode);

            var removed = new ManualResetEventSlim();
            // Uninstalling removes TestLogger from the shared device, so a later run can install
            // the same package again.
            Assert.True(application.StartRemoteUninstall((progress, status) => { if (progress == 100) { removed.Set(); } return status; }).Succeeded);
            Assert.True(removed.Wait(10000));
            File.Delete(package);
        }

        [Fact]
        public void ABadPackageIsRejectedWithItsReasonAndNothingIsInstalled()
        {
            var notAZip = Path.GetTempFileName();
            File.WriteAllText(notAZip, "not a zip");
            var noVersion = MakePackage(cConfig.Replace("<Version>1.2.3</Version>", string.Empty));
            var noFiles = MakePackage(cConfig, withFiles: false);

            // Each case trips a different check: a file that is not a zip; a config without
            // Version, whose message adds the element name after a newline; and a zip without the
            // files folder.
            foreach (var (package, expected) in new[]
            {
                (notAZip, Resources.ErrorMessageInvalidInstalltionFormat),
                (noVersion, Resources.ErrorMessageInvalidInstallationConfig + "\n<Version> is missing"),
                (noFiles, Resources.ErrorMessageInvalidInstallationFileContent)
            })
            {
                var started = false;
                string error;
                new ApplicationKernelService(new List<ApplicationFacade>()).AddApplication(package, info => started = true, (app, config) => true, out error);
                Assert.Equal(expected, error);
                Assert.False(started);
                File.Delete(package);
            }
        }

        [Fact]
        public void AnInstalledApplicationIsOnlyReplacedWhenTheUserAgrees()
        {
            var package = MakePackage(cConfig);
            // The listed entry is named "testlogger" in lower case, yet the service matches it to
            // the package's TestLogger and asks before replacing it.
            var installed = new List<ApplicationFacade>
            {
                new ApplicationFacade(null, "testlogger", "Test logger", new Version(1, 0), true, false, false, true, false, null, null)
            };
            ApplicationFacade asked = null;
            var started = false;
            string error;
            // When the user declines, the start callback is not used and the error stays empty, so
            // a refusal is not reported as an error.
            new ApplicationKernelService(installed).AddApplication(package, info => started = true, (app, config) => { asked = app; return false; }, out error);

            Assert.Same(installed[0], asked);
            Assert.False(started);
            Assert.Equal(string.Empty, error);
            File.Delete(package);
        }
    }
}
