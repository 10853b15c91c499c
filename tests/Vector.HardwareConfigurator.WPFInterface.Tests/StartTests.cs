/*
 * Checks StartArguments.Parse on the argument lists the program can be started with, plus one
 * refusal from CompositionRoot.CreateMainViewModel. Parse receives a predicate that accepts VN5640
 * as the only hardware type, so every type check here depends on that predicate. Each result
 * either carries Error, set to a resource text, or a Mode together with the fields that mode uses.
 */
using System;
using System.IO;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Main;
using Vector.HardwareConfigurator.ConfigurationInterface.Properties;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Xunit;

namespace Vector.HardwareConfigurator.WPFInterface.Tests
{
    /// <summary>
    /// The program's start: the launcher's arguments and the device they name.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The template is looked up in a Templates folder next to the test assembly.
        /// </summary>
        private static readonly string TemplateFile = Path.Combine(Path.GetDirectoryName(typeof(StartTests).Assembly.Location), "Templates", "SwitchTwoPorts.xml");

        private static StartArguments Parse(params string[] args)
        {
            return StartArguments.Parse(args, hwType => hwType == "VN5640");
        }

        [Fact]
        public void Parse_RefusesWrongArguments_WithTheTextThatSaysWhy()
        {
            // No arguments, a single argument, an unknown type, a negative index and a non-numeric
            // serial each give their own text; serial 0 with a file is refused as a wrong serial
            // number too.
            Assert.Equal(Resources.ApplicationMustBeStartedByvCANConf, Parse().Error);
            Assert.Equal(Resources.WrongParamsNumber, Parse("VN5640").Error);
            Assert.Equal(Resources.WrongHWType, Parse("VN1234", "0", "1234").Error);
            Assert.Equal(Resources.WrongHWIndex, Parse("VN5640", "-1", "1234").Error);
            Assert.Equal(Resources.WrongSerialNumber, Parse("VN5640", "0", "S1234").Error);
            Assert.Equal(Resources.WrongSerialNumber, Parse("0", "layout.gpb").Error);
        }

        [Fact]
        public void Parse_ReadsTheDevice_TheDeviceWithAFile_AndAConfigurationSet()
        {
            // Four arguments read as type, index, serial and remote host; a serial followed by a
            // file opens the device with that file; two .xml names, in any letter case, form a
            // configuration set.
            StartArguments device = Parse("VN5640", "1", "1234", "host1");
            Assert.Null(device.Error);
            Assert.Equal(StartArguments.StartMode.Device, device.Mode);
            Assert.Equal(("VN5640", 1, 1234, "host1"), (device.HardwareType, device.HardwareIndex, device.SerialNumber, device.RemoteHost));

            StartArguments deviceWithFile = Parse("1234", "layout.gpb");
            Assert.Equal(StartArguments.StartMode.DeviceWithFile, deviceWithFile.Mode);
            Assert.Equal((1234, "layout.gpb"), (deviceWithFile.SerialNumber, deviceWithFile.FileName));

            StartArguments set = Parse("a.xml", "b.XML");
            Assert.Equal(StartArguments.StartMode.ConfigurationSet, set.Mode);
            Assert.Equal(new[] { "a.xml", "b.XML" }, set.Files);
        }

        [Fact]
        public void CreateMainViewModel_RefusesAFileForADeviceThatIsNotConnected()
        {
            // The API service knows only the device with serial 1234, so asking for serial 4321
            // with a file returns the not-found text instead of a view model.
            var root = new CompositionRoot(new XlApiService(new XlDevice(XL_HWTYPE.VN5640, 0, 1234)), new SelectionService(), null, new LoggerServiceMock());

            Assert.Equal(Resources.OpenDeviceByFileErrorDeviceNotFound, root.CreateMainViewModel(Parse("4321", TemplateFile)));
        }
    }
}
