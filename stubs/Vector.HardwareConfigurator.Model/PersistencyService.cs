// Stand-in for the maker's assembly Vector.HardwareConfigurator.Model: a plain replacement written from the
// callers in part 001 (reading and writing the device's configuration), not the maker's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Google.Protobuf;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Plugins;
using Vector.Networkinterfaces.ConfigData.Device;

namespace Vector.HardwareConfigurator.Model
{
    public interface IPersistencyService
    {
        /// <summary>XML copies of the configurations written to the current device, newest first.</summary>
        IEnumerable<string> CurrentDeviceRecentXMLConfigs();
        HardwareConfiguration ReadHardwareConfiguration();
        void WriteHardwareConfiguration(HardwareConfiguration configuration);
        void WriteHardwareConfiguration(HardwareConfiguration configuration, XL_HWTYPE hwType);
        void SaveToPublicFolder(HardwareConfiguration configuration);
    }

    /// <summary>
    /// Reads and writes the configuration of the current device through the XL API, and keeps an XML copy of each
    /// configuration written to a device in the public folder.
    /// </summary>
    public class PersistencyService : IPersistencyService
    {
        /// <summary>How many XML copies are kept per device.</summary>
        private const int RecentFilesKept = 10;

        private readonly TransformerService mTransformerService;
        private readonly IXlApiService mXlApiService;
        private readonly PluginAPIService mPluginApiService;

        public PersistencyService(TransformerService transformerService, IXlApiService xlApiService, PluginAPIService pluginApiService)
        {
            mTransformerService = transformerService;
            mXlApiService = xlApiService;
            mPluginApiService = pluginApiService;
            PublicFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Vector", "Ethernet Device Configuration");
        }

        /// <summary>
        /// Folder of the XML copies; each device has its files there under its type and serial number.
        /// </summary>
        public string PublicFolder { get; set; }

        public IEnumerable<string> CurrentDeviceRecentXMLConfigs()
        {
            if (!Directory.Exists(PublicFolder))
            {
                return Enumerable.Empty<string>();
            }
            return new DirectoryInfo(PublicFolder).GetFiles(CurrentDevicePrefix(mXlApiService.HwType) + "*.xml")
                .OrderByDescending(f => f.Name)
                .Select(f => f.FullName)
                .ToList();
        }

        /// <summary>
        /// Reads the configuration bytes of the current device and turns them into the abstract configuration;
        /// a device without a configuration gives one without networks.
        /// </summary>
        public HardwareConfiguration ReadHardwareConfiguration()
        {
            byte[] data = mXlApiService.ReadGpbConfigurationAsBuffer() ?? new byte[0];
            return mTransformerService.TransformToAbstractConfiguration(Config.Parser.ParseFrom(data), mXlApiService.HwType);
        }

        public void WriteHardwareConfiguration(HardwareConfiguration configuration)
        {
            WriteHardwareConfiguration(configuration, mXlApiService.HwType);
        }

        /// <summary>
        /// Writes the configuration to the current device as a GPB configuration of the given type and keeps
        /// its XML copy.
        /// </summary>
        public void WriteHardwareConfiguration(HardwareConfiguration configuration, XL_HWTYPE hwType)
        {
            if (!configuration.VectorInterfaceConfigurations.Any())
            {
                configuration.Configurations.Add(DynamicVNCreator.CreateInstance(hwType.ToString()));
            }
            Config config = mTransformerService.TransformToGpbConfigurations(configuration).First();
            mXlApiService.WriteGpbConfiguration(config.ToByteArray());
            SaveToPublicFolder(configuration, hwType);
        }

        public void SaveToPublicFolder(HardwareConfiguration configuration)
        {
            SaveToPublicFolder(configuration, mXlApiService.HwType);
        }

        private void SaveToPublicFolder(HardwareConfiguration configuration, XL_HWTYPE hwType)
        {
            Directory.CreateDirectory(PublicFolder);
            string prefix = CurrentDevicePrefix(hwType);
            Serialization.Serialize(configuration, Path.Combine(PublicFolder, prefix + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".xml"));

            foreach (var old in new DirectoryInfo(PublicFolder).GetFiles(prefix + "*.xml").OrderByDescending(f => f.Name).Skip(RecentFilesKept))
            {
                old.Delete();
            }
        }

        private string CurrentDevicePrefix(XL_HWTYPE hwType)
        {
            return hwType + "_" + mXlApiService.GetSerialNumber() + "_";
        }
    }
}
