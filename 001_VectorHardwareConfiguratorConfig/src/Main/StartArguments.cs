using System;
using System.Collections.Generic;
using System.Linq;
using Vector.HardwareConfigurator.ConfigurationInterface.Properties;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Main
{
    /// <summary>
    /// The arguments the launcher (vCANconf) starts the program with, checked before anything is built:
    /// <list type="bullet">
    /// <item><c>hwType hwIndex serialNumber [remoteHost]</c>: opens that device and reads its configuration;</item>
    /// <item><c>serialNumber file</c>: opens the device with that serial number and loads the configuration file for it;</item>
    /// <item><c>file.xml [file.xml …]</c>: maps a configuration set to the connected devices.</item>
    /// </list>
    /// </summary>
    public class StartArguments
    {
        public enum StartMode
        {
            Device,
            DeviceWithFile,
            ConfigurationSet
        }

        public StartMode Mode { get; private set; }

        public string HardwareType { get; private set; }

        public int HardwareIndex { get; private set; } = -1;

        public int SerialNumber { get; private set; }

        /// <summary>
        /// The host a remote device is reached through; null for a local device.
        /// </summary>
        public string RemoteHost { get; private set; }

        /// <summary>
        /// The configuration file of <see cref="StartMode.DeviceWithFile"/>.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// The configuration files of <see cref="StartMode.ConfigurationSet"/>.
        /// </summary>
        public List<string> Files { get; private set; } = new List<string>();

        /// <summary>
        /// The text that tells why the arguments cannot start the program; null when they can.
        /// </summary>
        public string Error { get; private set; }

        /// <summary>
        /// Reads the arguments. <paramref name="isKnownHardwareType"/> tells whether a hardware type name names a device type.
        /// </summary>
        public static StartArguments Parse(string[] args, Func<string, bool> isKnownHardwareType)
        {
            var arguments = new StartArguments();
            if (args.Length == 0)
            {
                arguments.Error = Resources.ApplicationMustBeStartedByvCANConf;
            }
            else if (args.All(arg => arg.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)))
            {
                arguments.Mode = StartMode.ConfigurationSet;
                arguments.Files = args.ToList();
            }
            else if (args.Length == 2)
            {
                arguments.Mode = StartMode.DeviceWithFile;
                arguments.FileName = args[1];
                arguments.Error = arguments.ReadSerialNumber(args[0]);
            }
            else if (args.Length == 3 || args.Length == 4)
            {
                arguments.Mode = StartMode.Device;
                arguments.HardwareType = args[0];
                arguments.RemoteHost = args.Length == 4 ? args[3] : null;
                if (!isKnownHardwareType(args[0]))
                {
                    arguments.Error = Resources.WrongHWType;
                }
                else if (!int.TryParse(args[1], out int hardwareIndex) || hardwareIndex < 0)
                {
                    arguments.Error = Resources.WrongHWIndex;
                }
                else
                {
                    arguments.HardwareIndex = hardwareIndex;
                    arguments.Error = arguments.ReadSerialNumber(args[2]);
                }
            }
            else
            {
                arguments.Error = Resources.WrongParamsNumber;
            }
            return arguments;
        }

        /// <summary>
        /// A serial number is a positive number; the text of the error otherwise.
        /// </summary>
        private string ReadSerialNumber(string text)
        {
            if (!int.TryParse(text, out int serialNumber) || serialNumber <= 0)
            {
                return Resources.WrongSerialNumber;
            }
            SerialNumber = serialNumber;
            return null;
        }
    }
}
