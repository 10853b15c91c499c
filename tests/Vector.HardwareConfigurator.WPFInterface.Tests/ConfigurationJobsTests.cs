/*
 * Each test runs the main view model's commands against a device whose configuration starts as the
 * template's first protobuf configuration. xUnit builds a fresh instance per test, so the temp
 * folder, device, composition root and view model are new each time, and Dispose deletes the
 * folder afterwards. The root and the view model share one device object and one dialog recorder.
 * Layout() flattens networks, segments and ports into one string, so each assertion compares a
 * whole layout at once. The recorder returns a preset answer to every popup, which lets a test
 * pick the branch taken wherever the code asks the user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Google.Protobuf;
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Dialog;
using Vector.HardwareConfigurator.ConfigurationInterface.Help;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using Vector.HardwareConfigurator.ConfigurationInterface.Main;
using Vector.HardwareConfigurator.ConfigurationInterface.Properties;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.ConfigurationInterface.ViewModel;
using Vector.HardwareConfigurator.Model;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Model.Utils;
using Vector.Networkinterfaces.ConfigData.Device;
using Xunit;
using Filter = Vector.HardwareConfigurator.ConfigurationInterface.Item.Model.Filter;
using Uplink = Vector.HardwareConfigurator.ConfigurationInterface.Item.Model.Uplink;

namespace Vector.HardwareConfigurator.WPFInterface.Tests
{
    /// <summary>
    /// The jobs that move a configuration, through the main view model as the composition root joins it, over the
    /// stand-in device that starts with the shipped template: read, write, factory reset, open, save, recent files
    /// and templates, and the checks of a configuration against the device variant.
    /// </summary>
    public class ConfigurationJobsTests : IDisposable
    {
        /// <summary>
        /// Resolved next to the test assembly, so the Templates folder must be copied to the output
        /// directory. Tests never modify this file; TemplateWith writes edited copies instead.
        /// </summary>
        private static readonly string TemplateFile = Path.Combine(Path.GetDirectoryName(typeof(ConfigurationJobsTests).Assembly.Location), "Templates", "SwitchTwoPorts.xml");

        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each instance gets a folder name
        /// no other instance uses.
        /// </summary>
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "cfgjobs_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The third argument is the serial number that later checks expect as 1234: the
        /// recent-file name prefix, the validator call and the set mapping.
        /// </summary>
        private readonly XlDevice mDevice = new XlDevice(XL_HWTYPE.VN5640, 0, 1234);
        private readonly XlApiService mXl;
        /// <summary>
        /// The root and the main view model both receive this instance, so Shown collects popups
        /// from either of them.
        /// </summary>
        private readonly Dialogs mDialogs = new Dialogs();
        private readonly CompositionRoot mRoot;
        private readonly MainViewModel mMain;

        public ConfigurationJobsTests()
        {
            Directory.CreateDirectory(mFolder);
            // The template is deserialized, transformed to protobuf configurations, and the first
            // one is stored as bytes. The write tests later compare against this exact array
            // reference.
            mDevice.Configuration = new TransformerService().TransformToGpbConfigurations(Serialization.Deserialize(TemplateFile)).First().ToByteArray();

            // The device is opened by type and index as the launcher names it; index -1 keeps the connection
            // watcher, which runs on the WPF dispatcher, from starting.
            mXl = new XlApiService(mDevice) { DevIndex = 0 };
            mRoot = new CompositionRoot(mXl, new SelectionService(), mDialogs, new LoggerServiceMock());
            // Points the persistency service's public folder inside the temp folder, which Dispose
            // removes.
            mRoot.PersistencyService.PublicFolder = Path.Combine(mFolder, "public");
            // No command runs before the first test's assertions, yet the layout already holds the
            // device's configuration once the root and this view model are built.
            mMain = new MainViewModel(mRoot.Uplinks, "", -1, "VN5640", mRoot.PanelsViewModel, mRoot.SelectionService, mRoot.HardwareService,
                mRoot.LayoutService, mDialogs, mRoot.LoggerService, mRoot.PluginApiService, mXl, mRoot.PersistencyService, mRoot.TransformerService);
        }

        public void Dispose()
        {
            // Recursive delete removes the temp folder together with everything the tests wrote
            // into it.
            Directory.Delete(mFolder, true);
        }

        /// <summary>
        /// Format is "Network: Segment(Port Port), Segment(...) | Network: ...". The template gives
        /// "Ethernet1: Switch1(VPort1 Port1 Port2)". With no networks the joins return "", which
        /// the reset tests expect.
        /// </summary>
        private string Layout()
        {
            return string.Join(" | ", mRoot.LayoutService.Networks.Select(n => n.Name + ": " + string.Join(", ",
                n.Segments.Select(s => s.Name + "(" + string.Join(" ", s.Ports.Select(p => p.Name)) + ")"))));
        }

        /// <summary>
        /// The uplink without port IDs is taken as the USB one; First throws if no such uplink
        /// exists.
        /// </summary>
        private Uplink UsbUplink => mRoot.Uplinks.First(u => u.PortIDs.Count == 0);

        /// <summary>The template with one text replaced, saved in the test folder.</summary>
        private string TemplateWith(string name, string oldText, string newText)
        {
            string path = Path.Combine(mFolder, name);
            // String.Replace changes every occurrence of the text. If the text is absent, the copy
            // is written unchanged and no error is raised.
            File.WriteAllText(path, File.ReadAllText(TemplateFile).Replace(oldText, newText));
            return path;
        }

        private static Filter VidFilter(string vid)
        {
            var filter = new Filter(true);
            // The property receives the filter that owns it as its last argument. The null third
            // argument is the prefix length, which a VID does not have.
            filter.AddProperty(new FilterProperty(FilterType.VID, vid, null, filter));
            return filter;
        }

        [Fact]
        public void Start_ReadsTheDeviceConfigurationIntoTheLayout()
        {
            Assert.Equal("Ethernet1: Switch1(VPort1 Port1 Port2)", Layout());
            VChannelMode port1 = mRoot.LayoutService.Ports.OfType<PhysicalPort>().First(p => p.Name == "Port1").ChannelMode.ItemSelected;
            // Comparing tuples checks the speed and the master/slave role in a single assertion.
            Assert.Equal((SpeedType.Speed100MB, (BrClockType?)BrClockType.Master), (port1.Speed, port1.MasterSlave));
        }

        [Fact]
        public void Write_TheLayoutAndFiltersReachTheDevice_AndReadBackTheSame()
        {
            mRoot.LayoutService.Segments.Single().Name = "Backbone";
            ((Switch)mRoot.LayoutService.Segments.Single()).SwitchMode = FrameForwardType.BufferPerPort;
            UsbUplink.Add(VidFilter("10"));

            mMain.WriteHardwareConfigurationCommand.Execute(null);
            // Emptying the layout first means the read must rebuild every value from the bytes the
            // write placed on the device, not from what was left in memory.
            mRoot.LayoutService.Reset();
            mMain.ReadHardwareConfigurationCommand.Execute(null);

            Assert.Equal("Ethernet1: Backbone(VPort1 Port1 Port2)", Layout());
            Assert.Equal(FrameForwardType.BufferPerPort, ((Switch)mRoot.LayoutService.Segments.Single()).SwitchMode);
            var vid = (FilterProperty)UsbUplink.Filters.OfType<Filter>().Single().Filters.Single();
            Assert.Equal((FilterType.VID, "10"), (vid.MyType, vid.Value));
            // A successful write also records a recent XML configuration whose file name begins
            // with the device type and serial.
            Assert.StartsWith("VN5640_1234_", Path.GetFileName(mRoot.PersistencyService.CurrentDeviceRecentXMLConfigs().Single()));
        }

        [Fact]
        public void Write_AConfigurationTheVariantCannotHold_IsRefusedAndTheDeviceKeepsItsOwn()
        {
            byte[] before = mDevice.Configuration;
            // Nine VID filters on one uplink are more than the VN5640 variant accepts.
            for (int i = 1; i <= 9; i++)
            {
                UsbUplink.Add(VidFilter(i.ToString()));
            }

            mMain.WriteHardwareConfigurationCommand.Execute(null);

            // Assert.Same checks the reference: the refused write left the device's array in place
            // instead of replacing it.
            Assert.Same(before, mDevice.Configuration);
            Assert.StartsWith("Filter validation error", mDialogs.Shown.Last());
        }

        [Fact]
        public void Write_WithAnInvalidFilter_AnsweredNo_LeavesTheDeviceAsItWas()
        {
            byte[] before = mDevice.Configuration;
            UsbUplink.Add(VidFilter("no vid"));
            // The invalid VID raises a question; answering No abandons the write.
            mDialogs.Answer = CloseOptions.No;

            mMain.WriteHardwareConfigurationCommand.Execute(null);

            Assert.Same(before, mDevice.Configuration);
        }

        [Fact]
        public void AddFilterProperty_PastThePortsByteBudget_IsLeftOut()
        {
            var filter = new Filter(true);
            UsbUplink.Add(filter);

            filter.AddProperty(new FilterProperty(FilterType.IPDest, "10.0.0.0", 8, filter));
            filter.AddProperty(new FilterProperty(FilterType.IPSrc, "10.0.0.0", 8, filter));
            filter.AddProperty(new FilterProperty(FilterType.VID, "10", null, filter));

            // An address with a prefix takes 16 bytes; a port holds 30.
            Assert.Equal(new[] { FilterType.VID, FilterType.IPDest }, filter.Filters.Select(property => property.MyType).ToArray());
        }

        [Fact]
        public void LayoutEditing_AddsASegmentWithADictionaryPort_AndDeletingItFreesThePort()
        {
            var link = new DirectLink("Link1");
            // Port 3 comes from the port dictionary and is not yet in the layout; the template
            // uses two physical ports.
            PhysicalPort port3 = mRoot.PanelsViewModel.PortDictVm.PhysicalPortViewModels.Select(vm => vm.PhysicalPort).First(p => p.PhysicalPortNumberAsInt == 3);

            mRoot.LayoutService.AddSegment(link, mRoot.LayoutService.Networks.Single());
            mRoot.LayoutService.AddPort(port3, link);
            Assert.Equal("Ethernet1: Switch1(VPort1 Port1 Port2), Link1(Port3)", Layout());
            Assert.Equal(3, mRoot.PanelsViewModel.PortDictVm.UsedPhysicalPorts);

            // Removing the segment returns its port to the dictionary, so the used count drops
            // from 3 back to 2.
            mRoot.LayoutService.RemoveSegment(link);
            Assert.Equal(2, mRoot.PanelsViewModel.PortDictVm.UsedPhysicalPorts);
        }

        [Fact]
        public void LayoutEditing_ASegmentMovedToAnotherNetwork_KeepsItsPorts()
        {
            var switch1 = mRoot.LayoutService.Segments.Single();
            var ports = switch1.Ports.ToList();
            // A null network makes AddSegment create a new network, which becomes the last one in
            // the list.
            mRoot.LayoutService.AddSegment(new DirectLink("Link1"), null);
            var other = mRoot.LayoutService.Networks.Last();

            // Once the switch moves, its old network no longer appears; only the new one remains.
            // The ports keep their order and their link to the switch.
            mRoot.LayoutService.AddSegment(switch1, other);

            Assert.Same(other, mRoot.LayoutService.Networks.Single());
            Assert.Equal(ports, switch1.Ports);
            Assert.All(ports, port => Assert.Same(switch1, port.LinkedToSegment));
        }

        [Fact]
        public void AddToSegment_TheDictionarysVirtualPort_AddsACopyEachTime()
        {
            var dictionaryPort = mRoot.PanelsViewModel.PortDictVm.VirtualPortViewModels.Single();
            var switch1 = mRoot.LayoutService.Segments.Single();

            dictionaryPort.AddCommand.Execute(switch1);
            dictionaryPort.AddCommand.Execute(switch1);

            // Three is the template's VPort1 plus one copy per execution; the dictionary's own
            // port is never inserted.
            Assert.Equal(3, switch1.VirtualPorts.Count);
            Assert.DoesNotContain(dictionaryPort.Port, switch1.VirtualPorts);
        }

        [Fact]
        public void NewConfiguration_EmptiesTheLayout()
        {
            mMain.NewConfigurationCommand.Execute(null);

            Assert.Equal("", Layout());
            // The layout is emptied while the device still holds the old configuration, so the
            // hardware is marked dirty.
            Assert.True(mMain.IsDirtyHardware);
        }

        [Fact]
        public void Closing_WithChangesNotOnTheDevice_AsksFirst_AndCancelKeepsTheWindowOpen()
        {
            // The rename makes the layout differ from the device, which triggers the flash
            // question; Cancel keeps the window open.
            mRoot.LayoutService.Networks.Single().Name = "Changed";
            mDialogs.Answer = CloseOptions.Cancel;
            var closing = new CancelEventArgs();

            mMain.AskBeforeClosingCommand.Execute(closing);

            Assert.True(closing.Cancel);
            Assert.Equal(Resources.FlashBeforeClosing, mDialogs.Shown.Single());
        }

        [Fact]
        public void Closing_WithUnsavedFileChanges_StaysOpenWhenTheSaveFails()
        {
            string folder = Path.Combine(mFolder, "gone");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "lab.xml");
            File.Copy(TemplateFile, file);
            mMain.OpenConfiguration(file);
            // Deleting the folder after opening leaves the configuration bound to a path that can
            // no longer be written. Answer stays at its default Yes, and the test expects closing
            // to be cancelled.
            Directory.Delete(folder, true);
            mRoot.LayoutService.Networks.Single().Name = "Changed";
            var closing = new CancelEventArgs();

            mMain.AskBeforeClosingCommand.Execute(closing);

            Assert.True(closing.Cancel);
        }

        [Fact]
        public void Vlans_AndAPortsMembership_ReachTheDevice_AndReadBack()
        {
            // Adds a VLAN named "Cameras" with identifier 10 to the network's list and to Port1's
            // membership. The write, reset and read sequence then proves both are stored on the
            // device.
            var vlan = new VLan("Cameras", 10);
            mRoot.LayoutService.Networks.Single().VLans.Add(vlan);
            mRoot.LayoutService.Ports.First(p => p.Name == "Port1").Membership.Add(vlan);

            mMain.WriteHardwareConfigurationCommand.Execute(null);
            mRoot.LayoutService.Reset();
            mMain.ReadHardwareConfigurationCommand.Execute(null);

            Assert.Equal(("Cameras", (ushort?)10), mRoot.LayoutService.Networks.Single().VLansValid.Select(v => (v.Name, v.Identifier)).Single());
            Assert.Equal("Cameras", mRoot.LayoutService.Ports.First(p => p.Name == "Port1").Membership.Single().Name);
        }

        [Fact]
        public void FactoryReset_ClearsTheDeviceAndTheLayout()
        {
            mMain.FactoryResetCommand.Execute(null);

            // The device keeps an empty array rather than the template bytes.
            Assert.Empty(mDevice.Configuration);
            Assert.Equal("", Layout());
        }

        [Fact]
        public void OpenXmlFile_LoadsItsLayout()
        {
            // Only the network name attribute changes, so the expected layout differs from the
            // template in that name alone.
            string file = TemplateWith("lab.xml", "NetworkName=\"Ethernet1\"", "NetworkName=\"Lab\"");

            mMain.OpenConfiguration(file);

            Assert.Equal("Lab: Switch1(VPort1 Port1 Port2)", Layout());
            Assert.Equal(file, mMain.ConfigName);
        }

        [Fact]
        public void OpenFile_RefusesOneOutsideTheSchema_AnotherDevicesOne_AndABrokenGpb()
        {
            string outsideSchema = TemplateWith("colour.xml", "<ForwardGPTP>", "<Colour>red</Colour><ForwardGPTP>");
            string otherDevice = TemplateWith("vn5620.xml", "xsi:type=\"VN5640\"", "xsi:type=\"VN5620\"");
            string brokenGpb = Path.Combine(mFolder, "broken.gpb");
            File.WriteAllText(brokenGpb, "not a configuration");

            // Three bad files are opened in turn: one with an element outside the schema, one for
            // another device type, and one that is not protobuf. The layout must stay the
            // template's, and each file must show exactly one popup.
            foreach (string file in new[] { outsideSchema, otherDevice, brokenGpb })
            {
                mMain.OpenConfiguration(file);
            }

            Assert.Equal("Ethernet1: Switch1(VPort1 Port1 Port2)", Layout());
            Assert.Equal(3, mDialogs.Shown.Count);
            Assert.Contains("xml schema was invalid", mDialogs.Shown[0]);
        }

        [Fact]
        public void OpenGpbFile_LoadsTheDeviceConfigurationItHolds()
        {
            // Renaming the segment in the XML before transforming it shows the loaded layout
            // really came from this file.
            var configuration = Serialization.Deserialize(TemplateWith("gpb.xml", "Name=\"Switch1\"", "Name=\"FromGpb\""));
            string file = Path.Combine(mFolder, "layout.gpb");
            File.WriteAllBytes(file, mRoot.TransformerService.TransformToGpbConfigurations(configuration).First().ToByteArray());

            mMain.OpenConfiguration(file);

            Assert.Equal("Ethernet1: FromGpb(VPort1 Port1 Port2)", Layout());
        }

        [Fact]
        public void SaveAs_WritesAFileThatReopensAsSaved()
        {
            // With FileName set, the save dialog reports success with this path.
            mDialogs.FileName = Path.Combine(mFolder, "saved.xml");
            mMain.SaveAsCommand.Execute(null);
            mRoot.LayoutService.Networks.Single().Name = "Changed";
            // The rename is an unsaved change, so reopening asks first. Answering No keeps the
            // rename out of the file, and the reopened layout must match what was saved.
            mDialogs.Answer = CloseOptions.No;

            mMain.OpenConfiguration(mDialogs.FileName);

            // Validate is called only for its effect; the test passes only if it completes.
            Serialization.Validate(mDialogs.FileName);
            Assert.Equal("Ethernet1: Switch1(VPort1 Port1 Port2)", Layout());
        }

        [Fact]
        public void NewFromTemplate_LoadsTheTemplateLayout()
        {
            // Resetting first empties the layout, so the assertion proves the template load filled
            // it.
            mMain.FactoryResetCommand.Execute(null);

            mMain.NewTemplateCommand.Execute(Tuple.Create("Switch with two ports", "", TemplateFile));

            Assert.Equal("Ethernet1: Switch1(VPort1 Port1 Port2)", Layout());
            Assert.True(mMain.IsDirtyHardware);
        }

        [Fact]
        public void ConfigurationVersusVariantValidator_TellsACompatibleFileFromOneWithASpeedThePortLacks()
        {
            // Port1's speed is changed to one the port does not offer, so only the file's
            // compatibility result should differ.
            string tooFast = TemplateWith("fast.xml", "<Speed>Speed100MB</Speed>", "<Speed>GSbMau</Speed>");
            var validator = new ConfigurationVersusVariantValidator(mXl);

            var compatible = validator.Validate(Tuple.Create(TemplateFile, "VN5640", 1234, mXl.GetAllV3CapableDevices()));
            var incompatible = validator.Validate(Tuple.Create(tooFast, "VN5640", 1234, mXl.GetAllV3CapableDevices()));

            Assert.True(compatible.Single().Item3);
            Assert.False(incompatible.Single().Item3);
            // With no device given, the overload reports the configuration as incompatible and
            // fills the error list.
            Assert.False(validator.Validate(Serialization.Deserialize(TemplateFile), null, out List<string> errors));
            Assert.NotEmpty(errors);
        }

        [Fact]
        public void ConfigurationSet_MapsTheFileToItsDevice_AndApplyingWritesIt()
        {
            mMain.FactoryResetCommand.Execute(null);
            // The serial is set to 1234 so the mapping can pair the file with this device. The
            // factory reset above empties the device, which proves the later bytes come from
            // ApplyMapping.
            string file = TemplateWith("set.xml", "SerialNumber=\"0\"", "SerialNumber=\"1234\"");
            string directory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = mFolder;
            try
            {
                var set = new SelectDeviceSetViewModel(CompositionRoot.CreateConfigurationSetMapping(mXl, new[] { file }), null, mXl, false);
                Assert.True(set.SetValid);
                Assert.Equal(1234, set.Mapping.Single().SelectedDevice.SerialNumber);

                set.ApplyMapping();
            }
            finally
            {
                // Restored in finally so a failed assertion does not leave later tests running
                // inside a folder that Dispose deletes.
                Environment.CurrentDirectory = directory;
            }

            // The device bytes are parsed back as a protobuf configuration to check the segment
            // name that was written.
            Assert.Equal("Switch1", Config.Parser.ParseFrom(mDevice.Configuration).Networks.Single().Segments.Single().Name);
            Assert.True(mDevice.IsV3);
        }

        /// <summary>Answers every dialog with the answer set, and keeps the texts shown.</summary>
        private class Dialogs : IDialogService
        {
            /// <summary>
            /// Yes is the default answer, so tests that don't set Answer accept every question.
            /// </summary>
            public CloseOptions Answer = CloseOptions.Yes;
            /// <summary>
            /// While this stays null, both file dialogs report that they were cancelled.
            /// </summary>
            public string FileName;
            public readonly List<string> Shown = new List<string>();

            public (bool? result, string filename) ShowOpenFileDialog(string filter) => (FileName != null, FileName);

            public (bool? result, string filename) ShowSaveFileDialog(string filter, string path) => (FileName != null, FileName);

            public (bool? result, CloseOptions answer) ShowPopUp(string output, ButtonOptions option = ButtonOptions.OK, string title = null, string SymbolName = null, HelpReference.URL? helpURL = null)
            {
                // The error and info popups route through here as well, so Shown counts every kind
                // of popup.
                Shown.Add(output);
                return (true, Answer);
            }

            public (bool? result, CloseOptions answer) ShowErrorPopUp(string output) => ShowPopUp(output);

            public (bool? result, CloseOptions answer) ShowInfoPopUp(string output) => ShowPopUp(output);
        }
    }
}
