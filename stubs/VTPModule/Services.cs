// Stand-in for the device's RPC service proxies (IDL namespace VTPModule: Globals.CreateProxy,
// PlatformManager, WiFiManager, RemoteCoreManager); not the device's services. Each call works on
// the in-memory SimulatedDevice of the proxy's endpoint and returns a StatusCode as int.
namespace VTPModule
{
    using System;
    using System.Collections.Generic;
    using VectorLightRPCNet;
    using Version = VectorLightRPCNet.Version;

    public static class Globals
    {
        private static readonly Dictionary<string, Func<ORB, uint, ServantProxy>> sServices = new Dictionary<string, Func<ORB, uint, ServantProxy>>
        {
            { "PlatformManager", (orb, handle) => new PlatformManager(orb, handle) },
            { "WiFiManager", (orb, handle) => new WiFiManager(orb, handle) },
            { "RemoteCoreManager", (orb, handle) => new RemoteCoreManager(orb, handle) },
            { "EthernetManager", (orb, handle) => new EthernetManager(orb, handle) }
        };

        /// <summary>
        /// Creates the proxy of the named service on an open connection.
        /// </summary>
        public static int? CreateProxy<T>(ORB orbObject, uint connectionHandle, string name, ref T proxy, out Version version) where T : ServantProxy
        {
            version = null;
            if (orbObject == null || !orbObject.IsConnected(connectionHandle))
            {
                return ServantProxy.ConnectionClosed;
            }

            Func<ORB, uint, ServantProxy> create;
            if (name == null || !sServices.TryGetValue(name, out create) || !(create(orbObject, connectionHandle) is T created))
            {
                return (int)StatusCode.NotSupported;
            }

            proxy = created;
            version = new Version(1, 0);
            return (int)StatusCode.SUCCESS;
        }
    }

    /// <summary>
    /// Base of the service proxies: runs a call on the endpoint's device under its lock.
    /// </summary>
    public abstract class DeviceServiceProxy : ServantProxy
    {
        protected DeviceServiceProxy(ORB orb, uint connectionHandle) : base(orb, connectionHandle)
        {
        }

        private protected int Run(Func<SimulatedDevice, StatusCode> call)
        {
            var endpoint = Reachable ? Endpoint : null;
            if (endpoint == null)
            {
                return ConnectionClosed;
            }

            var device = SimulatedDevice.At(endpoint);
            lock (device)
            {
                return (int)call(device);
            }
        }

        /// <summary>
        /// Reads a value of the endpoint's device; the default value when the device is not reachable.
        /// </summary>
        private protected int Read<T>(Func<SimulatedDevice, T> read, out T value)
        {
            T result = default(T);
            var status = Run(device =>
            {
                result = read(device);
                return StatusCode.SUCCESS;
            });
            value = result;
            return status;
        }
    }

    /// <summary>
    /// Admin password, admin lock and access mask of the device.
    /// </summary>
    public class PlatformManager : DeviceServiceProxy
    {
        internal PlatformManager(ORB orb, uint connectionHandle) : base(orb, connectionHandle)
        {
        }

        public int CheckConnection()
        {
            return Run(device => StatusCode.SUCCESS);
        }

        /// <summary>
        /// The old password must match once a password is set.
        /// </summary>
        public int ChangeAdminPassword(string oldPassword, string newPassword)
        {
            return Run(device =>
            {
                if (device.AdminPassword != null && device.AdminPassword != oldPassword)
                {
                    return StatusCode.ACCESS_DENIED;
                }

                device.AdminPassword = newPassword;
                return StatusCode.SUCCESS;
            });
        }

        public int IsAdminPasswordSet(out bool isSet)
        {
            return Read(device => !string.IsNullOrEmpty(device.AdminPassword), out isSet);
        }

        public int UnlockAdminAccess(string password)
        {
            return Run(device =>
            {
                if (string.IsNullOrEmpty(device.AdminPassword) || device.AdminPassword != password)
                {
                    return StatusCode.ACCESS_DENIED;
                }

                device.AdminAccessUnlocked = true;
                return StatusCode.SUCCESS;
            });
        }

        public int LockAdminAccess()
        {
            return Run(device =>
            {
                device.AdminAccessUnlocked = false;
                return StatusCode.SUCCESS;
            });
        }

        public int IsAdminAccessUnlocked(out bool unlocked)
        {
            return Read(device => device.AdminAccessUnlocked, out unlocked);
        }

        public int GetAccessMask(out AccessMask accessMask)
        {
            return Read(device => device.AccessMask.Copy(), out accessMask);
        }

        /// <summary>
        /// Only with admin access unlocked.
        /// </summary>
        public int SetAccessMask(AccessMask accessMask)
        {
            return Run(device =>
            {
                if (!device.AdminAccessUnlocked)
                {
                    return StatusCode.ACCESS_DENIED;
                }

                device.AccessMask = (accessMask ?? new AccessMask()).Copy();
                return StatusCode.SUCCESS;
            });
        }
    }

    /// <summary>
    /// WLAN mode, profiles, hotspot and connection state of the device's one WLAN adapter (index 0).
    /// </summary>
    public class WiFiManager : DeviceServiceProxy
    {
        internal WiFiManager(ORB orb, uint connectionHandle) : base(orb, connectionHandle)
        {
        }

        public int GetWiFiMode(out WiFiMode mode)
        {
            return Read(device => device.WiFiMode, out mode);
        }

        public int SetWiFiMode(WiFiMode mode)
        {
            return Run(device =>
            {
                device.WiFiMode = mode;
                return StatusCode.SUCCESS;
            });
        }

        public int GetHotspotConfiguration(out WiFiHotspotConfiguration configuration)
        {
            return Read(device => device.Hotspot.Copy(), out configuration);
        }

        public int SetHotspotConfiguration(WiFiHotspotConfiguration configuration, string password)
        {
            return Run(device =>
            {
                if (configuration == null)
                {
                    return StatusCode.CONFIGURATION_WRITE_ERROR;
                }

                device.Hotspot = configuration.Copy();
                device.HotspotPassword = password ?? string.Empty;
                return StatusCode.SUCCESS;
            });
        }

        /// <summary>
        /// The in-memory device has no network in reach.
        /// </summary>
        public int GetAvailableNetworks(uint adapterIndex, out List<WiFiNetwork> networks)
        {
            networks = new List<WiFiNetwork>();
            return RunOnAdapter(adapterIndex, device => StatusCode.SUCCESS);
        }

        public int GetConfigurations(uint adapterIndex, out List<WiFiConfiguration> configurations)
        {
            return GetProfiles(adapterIndex, out configurations, (profile, position) => { profile = profile.Copy(); profile.Position = position; return profile; });
        }

        public int GetConfigurations2(uint adapterIndex, out List<WiFiConfiguration2> configurations)
        {
            return GetProfiles(adapterIndex, out configurations, (profile, position) => { profile = profile.Copy(); profile.Position = position; return profile; });
        }

        /// <summary>
        /// Adds the profile at the end, or replaces the one with its ConfigId in place when overwrite is set.
        /// </summary>
        public int SetConfiguration(uint adapterIndex, WiFiConfiguration configuration, bool overwrite)
        {
            return configuration == null ? (int)StatusCode.CONFIGURATION_WRITE_ERROR
                : RunOnAdapter(adapterIndex, device => StoreProfile(device, configuration.ConfigId, configuration.Copy(), overwrite));
        }

        public int SetConfiguration2(uint adapterIndex, WiFiConfiguration2 configuration, bool overwrite)
        {
            return configuration == null ? (int)StatusCode.CONFIGURATION_WRITE_ERROR
                : RunOnAdapter(adapterIndex, device => StoreProfile(device, configuration.ConfigId, configuration.Copy(), overwrite));
        }

        public int RemoveConfiguration(uint adapterIndex, WiFiConfiguration configuration)
        {
            return RunOnAdapter(adapterIndex, device =>
            {
                var position = IndexOf(device, configuration != null ? configuration.ConfigId : null);
                if (position < 0)
                {
                    return StatusCode.WiFiManager_CannotDeleteConfiguration;
                }

                device.Profiles.RemoveAt(position);
                return StatusCode.SUCCESS;
            });
        }

        /// <summary>
        /// Moves the profile to the zero-based position; the others keep their order.
        /// </summary>
        public int SetConfigurationPosition(uint adapterIndex, string configId, uint position)
        {
            return RunOnAdapter(adapterIndex, device =>
            {
                var current = IndexOf(device, configId);
                if (current < 0 || position >= device.Profiles.Count)
                {
                    return StatusCode.CONFIGURATION_WRITE_ERROR;
                }

                var profile = device.Profiles[current];
                device.Profiles.RemoveAt(current);
                device.Profiles.Insert((int)position, profile);
                return StatusCode.SUCCESS;
            });
        }

        /// <summary>
        /// In access-point mode the hotspot is the connection. The in-memory device has no
        /// network in reach, so in other modes it is not connected.
        /// </summary>
        public int GetConnectionStatus(uint adapterIndex, out WiFiConnection connection)
        {
            var result = new WiFiConnection { Status = WiFiConnectionStatus.WiFiConnectionStatusDisconnected };
            var status = RunOnAdapter(adapterIndex, device =>
            {
                if (device.WiFiMode == WiFiMode.AccessPoint)
                {
                    result.ProfileName = device.Hotspot.Name;
                    result.Status = WiFiConnectionStatus.WiFiConnectionStatusConnected;
                }

                return StatusCode.SUCCESS;
            });
            connection = result;
            return status;
        }

        /// <summary>
        /// Copies of the profiles of one kind, each with its position.
        /// </summary>
        private int GetProfiles<T>(uint adapterIndex, out List<T> profiles, Func<T, uint, T> copyAt) where T : class
        {
            var found = new List<T>();
            var status = RunOnAdapter(adapterIndex, device =>
            {
                for (var position = 0; position < device.Profiles.Count; position++)
                {
                    if (device.Profiles[position] is T profile)
                    {
                        found.Add(copyAt(profile, (uint)position));
                    }
                }

                return StatusCode.SUCCESS;
            });
            profiles = found;
            return status;
        }

        private int RunOnAdapter(uint adapterIndex, Func<SimulatedDevice, StatusCode> call)
        {
            return adapterIndex == 0 ? Run(call) : (int)StatusCode.NotSupported;
        }

        private static StatusCode StoreProfile(SimulatedDevice device, string configId, object profile, bool overwrite)
        {
            if (string.IsNullOrEmpty(configId))
            {
                return StatusCode.CONFIGURATION_WRITE_ERROR;
            }

            var position = IndexOf(device, configId);
            if (position < 0)
            {
                device.Profiles.Add(profile);
            }
            else if (overwrite)
            {
                device.Profiles[position] = profile;
            }
            else
            {
                return StatusCode.CONFIGURATION_ALREADY_SET;
            }

            return StatusCode.SUCCESS;
        }

        private static int IndexOf(SimulatedDevice device, string configId)
        {
            return device.Profiles.FindIndex(profile =>
                (profile as WiFiConfiguration)?.ConfigId == configId || (profile as WiFiConfiguration2)?.ConfigId == configId);
        }
    }

    /// <summary>
    /// The device's remote-core settings.
    /// </summary>
    public class RemoteCoreManager : DeviceServiceProxy
    {
        internal RemoteCoreManager(ORB orb, uint connectionHandle) : base(orb, connectionHandle)
        {
        }

        public int LoadRemoteCoreSettings(ref RemoteCoreSettings settings)
        {
            RemoteCoreSettings stored = null;
            var status = Run(device =>
            {
                stored = device.RemoteCoreSettings.Copy();
                return StatusCode.SUCCESS;
            });
            if (stored != null)
            {
                settings = stored;
            }

            return status;
        }

        public int SaveRemoteCoreSettings(RemoteCoreSettings settings)
        {
            return Run(device =>
            {
                if (settings == null)
                {
                    return StatusCode.CONFIGURATION_WRITE_ERROR;
                }

                device.RemoteCoreSettings = settings.Copy();
                return StatusCode.SUCCESS;
            });
        }
    }
}
