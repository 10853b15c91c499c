/*
 * Exercises the plug-in's admin-access, WLAN, remote-core and ethernet services over the
 * connection of a ServiceSession. Most service methods take a completion callback;
 * ServiceSession.Await blocks until that callback runs and returns either the status alone or the
 * status paired with the result. The remote-core service returns tasks instead, and their Result
 * is read directly. Each test opens its own session, writes settings, and reads them back to
 * confirm the device kept them.
 */
using System.Collections.Generic;
using System.Linq;
using Vector.VTP.ControlPlugin.Services;
using Xunit;

namespace Vector.VTP.ControlPlugin.Tests
{
    /// <summary>
    /// The device's RPC services (admin access, WLAN, remote core, ethernet) through the plug-in's
    /// services and connection manager, against the RPC stand-in device.
    /// </summary>
    public class PlatformServiceTests
    {
        [Fact]
        public void AWrongAdminPasswordIsRefusedAndAnnouncesNoUnlock()
        {
            using (var session = new ServiceSession())
            {
                var service = new PlatformManagerService(session.Manager);
                var lockChanges = new List<bool>();
                service.AdminAccessLockChanged += (s, e) => lockChanges.Add(e.Unlocked);
                // Setting a known password first makes the wrong-password case independent of any
                // earlier password; the status of this call is not checked.
                ServiceSession.Await(cb => service.ChangeAdminPassword(string.Empty, "secret", cb));

                // A refused unlock returns a nonzero status, leaves access locked and raises no
                // AdminAccessLockChanged event.
                Assert.NotEqual(0, ServiceSession.Await(cb => service.UnlockAdminAccess(ServiceSession.Secure("wrong"), cb)));
                Assert.Equal((0, false), ServiceSession.Await<bool>(service.IsAdminAccessUnlocked));
                Assert.Empty(lockChanges);
            }
        }

        [Fact]
        public void WlanModeProfilesAndHotspotAreKeptByTheDevice()
        {
            using (var session = new ServiceSession())
            {
                var service = new WiFiManagerService(session.Manager);

                Assert.Equal(0, ServiceSession.Await(cb => service.SetWiFiMode(VTPModule.WiFiMode.Infrastructure, cb)));
                Assert.Equal((0, VTPModule.WiFiMode.Infrastructure), ServiceSession.Await<VTPModule.WiFiMode>(service.GetWiFiMode));

                // Home is written twice and the second write replaces the first in place, so the
                // list ends with one Home entry whose passphrase is two.
                Assert.Equal(0, ServiceSession.Await(cb => service.SetWiFiConfiguration(new VTPModule.WiFiConfiguration { ConfigId = "Home", SSID = "Home", Passphrase = "one" }, cb)));
                Assert.Equal(0, ServiceSession.Await(cb => service.SetWiFiConfiguration(new VTPModule.WiFiConfiguration { ConfigId = "Lab", SSID = "Lab" }, cb)));
                Assert.Equal(0, ServiceSession.Await(cb => service.SetWiFiConfiguration(new VTPModule.WiFiConfiguration { ConfigId = "Home", SSID = "Home", Passphrase = "two" }, cb)));
                // Moving Lab to index 0 puts it ahead of Home, and the expected list below depends
                // on that order.
                Assert.Equal(0, ServiceSession.Await(cb => service.SetWiFiConfigurationPosition("Lab", 0, cb)));
                var profiles = ServiceSession.Await<IEnumerable<VTPModule.WiFiConfiguration>>(service.GetWiFiConfigurations);
                // Lab has no passphrase and reads back as an empty string, so it appears as its id
                // alone, while Home shows both its id and its passphrase.
                Assert.Equal(new[] { "Lab", "Home:two" }, profiles.Result.Select(p => p.Passphrase == string.Empty ? p.ConfigId : p.ConfigId + ":" + p.Passphrase));

                // Removing Lab leaves Home as the only profile.
                Assert.Equal(0, ServiceSession.Await(cb => service.RemoveConfiguration("Lab", cb)));
                profiles = ServiceSession.Await<IEnumerable<VTPModule.WiFiConfiguration>>(service.GetWiFiConfigurations);
                Assert.Equal(new[] { "Home" }, profiles.Result.Select(p => p.ConfigId));

                var hotspot = new VTPModule.WiFiHotspotConfiguration { Name = "VTP-Hotspot", MaxUser = 4, Channel = 6, Frequency = VTPModule.WiFiFrequency.WiFi5G };
                // The key is passed as a separate argument, and only the hotspot's name, user
                // limit, channel and band are compared on the way back.
                Assert.Equal(0, ServiceSession.Await(cb => service.SetHotspotConfiguration(hotspot, "hotspot-key", cb)));
                var read = ServiceSession.Await<VTPModule.WiFiHotspotConfiguration>(service.GetHotspotConfiguration).Result;
                Assert.Equal(("VTP-Hotspot", 4u, 6u, VTPModule.WiFiFrequency.WiFi5G), (read.Name, read.MaxUser, read.Channel, read.Frequency));
            }
        }

        [Fact]
        public void RemoteCoreSettingsAreSavedAndLoadedAndFailWithoutADevice()
        {
            using (var session = new ServiceSession())
            {
                var service = new RemoteCoreManagerService(session.Manager);
                var settings = new VTPModule.RemoteCoreSettings { SessionIdentifier = "session", ServerAddress = "server.local", ProxyAddress = "http://proxy:8080", Flags = 5 };

                // These calls return tasks, so Result blocks until the device answers; a Status of
                // 0 means the write was accepted.
                Assert.Equal(0, service.SetRemoteCoreSettings(settings).Result.Status);
                var loaded = service.GetRemoteCoreSettings().Result;
                Assert.Equal((0, "session", "server.local", "http://proxy:8080", 5u),
                    (loaded.Status, loaded.Result.SessionIdentifier, loaded.Result.ServerAddress, loaded.Result.ProxyAddress, loaded.Result.Flags));

                // Without an active connection the call still completes, and the test expects
                // status 999 rather than an exception.
                session.Manager.ResetActiveConnection();
                Assert.Equal(999, service.GetRemoteCoreSettings().Result.Status);
            }
        }

        [Fact]
        public void EthernetManagerKeepsTheWlanAdapterSettings()
        {
            using (var session = new ServiceSession())
            {
                var service = new EthernetManagerService(session.Manager);
                var settings = new Services.Models.AdapterSettings { EnableDHCP = false, Address = "192.168.20.5", Subnet = "255.255.255.0", Gateway = "192.168.20.1" };

                // The settings given carry no adapter name, yet the value read back names the
                // adapter WLAN.
                Assert.Equal(0, ServiceSession.Await(cb => service.SetWiFiAdapterSettings(settings, cb)));
                var read = ServiceSession.Await<Services.Models.AdapterSettings>(service.GetWiFiAdapterSettings).Result;
                Assert.Equal(("WLAN", false, "192.168.20.5", "255.255.255.0"), (read.AdapterName, read.EnableDHCP, read.Address, read.Subnet));
            }
        }
    }
}
