using System.IO;
using GalaSoft.MvvmLight.Ioc;
using Vector.VTP.ControlPlugin.Services;
using Vector.VTP.Core.Plugin.AddInViews_V2;
using Xunit;

namespace Vector.VTP.ControlPlugin.Tests
{
    /// <summary>
    /// The host's entry points into the plug-in that run without WPF: the rest (Initialize, tab
    /// activation, help) needs the plug-in's WPF views.
    /// </summary>
    public class HostEntryTests
    {
        [Fact]
        public void ShutdownFromTheHostCleansUpThePluginsTemporaryDirectories()
        {
            // The plug-in registers itself as the file and window service, as in a fresh host process.
            SimpleIoc.Default.Reset();
            IAddIn plugin = new ControlPlugin();
            var directory = FilePathProvider.GetUniqueTempDirectoryPath();

            plugin.Shutdown();

            Assert.False(Directory.Exists(directory));
        }
    }
}
