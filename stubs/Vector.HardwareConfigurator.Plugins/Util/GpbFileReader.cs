// Stand-in for the maker's assembly Vector.HardwareConfigurator.Plugins: a plain replacement written from the
// callers in part 001, not the maker's code.
using System.IO;
using Vector.Networkinterfaces.ConfigData.Device;

namespace Vector.HardwareConfigurator.Plugins.Util
{
    /// <summary>
    /// Reads a device configuration saved as a GPB (protobuf) file.
    /// </summary>
    public static class GpbFileReader
    {
        /// <summary>Throws InvalidProtocolBufferException when the file holds no device configuration.</summary>
        public static void ReadFromFile(string path, out Config config)
        {
            config = Config.Parser.ParseFrom(File.ReadAllBytes(path));
        }
    }
}
