/*
 * Checks that the managed wrappers over native records return what was set through a constructor
 * or an initializer, and that a record copied into an enclosing process record reads back there
 * too. It also fixes how NativeInterop turns a Win32 time-zone record into a TimeZoneInfo, how
 * HRESULT_FROM_WIN32 maps codes, and that VtpResult uses the sign bit as its failure flag. The
 * class is unsafe because the tests take the addresses of stack records and dereference the
 * Native() pointers.
 */
using System;
using Vector.VTP.Control;
using Xunit;

namespace Vector.VTP.Control.Tests
{
    /// <summary>The native records 002 builds and reads, and its error and time-zone rules.</summary>
    public unsafe class NativeRecordTests
    {
        [Fact]
        public void ExecutableInformationReadsBackThroughItsRecordAndAProcessRecord()
        {
            var start = new VAppExecutableStartConfiguration(VAutostartMode.OnAppActivate, "-v --log", 3);
            var executable = new VAppExecutableInformation("tool", @"C:\apps\tool.exe", start);
            Assert.Equal("tool", executable.Alias);
            Assert.Equal(@"C:\apps\tool.exe", executable.ExecPath);
            Assert.Equal("-v --log", executable.StartOptions.CmdLineArgs);
            Assert.Equal(3u, executable.StartOptions.RestartOn);

            var process = new VAppProcessInformation();
            // The pointer assignment copies the whole executable record by value into the process
            // record's Executable field, and the asserts below read the alias, arguments and
            // autostart mode back through the process wrapper.
            process.Native()->Executable = *executable.Native();
            Assert.Equal("tool", process.Executable.Alias);
            Assert.Equal("-v --log", process.Executable.StartOptions.CmdLineArgs);
            Assert.Equal(VAutostartMode.OnAppActivate, process.Executable.StartOptions.AutoStartMode);
        }

        [Fact]
        public void RegistryValueReadsBackWhatIsSet()
        {
            var value = new VRegistryValue { Root = VRegistryRoot.LocalMachine, Key = @"SOFTWARE\App", Name = "Mode", Value = "fast", Type = VRegistryValueType.String, View = VRegistryView.Registry64 };
            Assert.Equal((VRegistryRoot.LocalMachine, @"SOFTWARE\App", "Mode", "fast"), (value.Root, value.Key, value.Name, value.Value));
            Assert.Equal((VRegistryValueType.String, VRegistryView.Registry64), (value.Type, value.View));
        }

        [Fact]
        public void AppChannelAssignmentReadsBackWhatIsSet()
        {
            var assignment = new VAppChannelAssignment { AppName = "CANoe", AppChannelIdx = 2, BusType = VXlBusType.XlBusTypeLin, HwType = VXlHwType.Virtual_Ctrl, HwIndex = 1, HwChannel = 4 };
            Assert.Equal(("CANoe", 2u, VXlBusType.XlBusTypeLin), (assignment.AppName, assignment.AppChannelIdx, assignment.BusType));
            Assert.Equal((VXlHwType.Virtual_Ctrl, 1u, 4u), (assignment.HwType, assignment.HwIndex, assignment.HwChannel));
        }

        [Fact]
        public void ToTimeZoneInfoBuildsZonesWithAndWithoutDaylightSavingAndUtcForNoName()
        {
            // Bias is the number of minutes to add to local time to get UTC, so -60 gives a base
            // offset of +1 hour, and DaylightBias -60 adds one more hour in summer, which makes +2
            // hours.
            var zone = new _TIME_ZONE_INFORMATION { Bias = -60, DaylightBias = -60 };
            NativeInterop.CopyWide(zone.StandardName, 32, "Test Standard Time");
            // Under the Windows transition rule, wDay 5 means the last such weekday of the month,
            // so daylight time runs from late March to late October and 1 July falls inside it.
            zone.StandardDate = new _SYSTEMTIME { wMonth = 10, wDay = 5, wHour = 3 };
            zone.DaylightDate = new _SYSTEMTIME { wMonth = 3, wDay = 5, wHour = 2 };
            TimeZoneInfo daylight = NativeInterop.ToTimeZoneInfo(&zone);
            Assert.True(daylight.SupportsDaylightSavingTime);
            Assert.Equal(TimeSpan.FromHours(1), daylight.BaseUtcOffset);
            Assert.Equal(TimeSpan.FromHours(2), daylight.GetUtcOffset(new DateTime(2024, 7, 1)));

            // A zero month in StandardDate marks a zone with no transitions, so the same offsets
            // now give a zone without daylight saving.
            zone.StandardDate.wMonth = 0;
            Assert.False(NativeInterop.ToTimeZoneInfo(&zone).SupportsDaylightSavingTime);

            // With an empty name the converter returns the shared TimeZoneInfo.Utc instance
            // itself, and Assert.Same checks that by reference.
            zone.StandardName[0] = '\0';
            Assert.Same(TimeZoneInfo.Utc, NativeInterop.ToTimeZoneInfo(&zone));
        }

        [Fact]
        public void HresultFromWin32SetsTheWin32FacilityAndKeepsSuccessAndHresults()
        {
            // A Win32 code gets the severity bit and facility 7 in its high word, so 5 becomes
            // 0x80070000 | 5 = 0x80070005. Zero stays zero, and a value that already has the
            // failure bit set passes through unchanged.
            Assert.Equal(unchecked((int)0x80070005), NativeInterop.HRESULT_FROM_WIN32(5));
            Assert.Equal(0, NativeInterop.HRESULT_FROM_WIN32(0));
            Assert.Equal(unchecked((int)0x80004005), NativeInterop.HRESULT_FROM_WIN32(0x80004005));
        }

        [Fact]
        public void VtpResultSucceedsOnlyOnNonNegativeCodes()
        {
            // Succeeded follows the sign of the code, so a value with the top bit set fails and 1
            // succeeds; HRESULT gives the same 32 bits as an unsigned number.
            Assert.False(new VtpResult(unchecked((int)0x80004001)).Succeeded);
            Assert.Equal(0x80070057u, new VtpResult(unchecked((int)0x80070057)).HRESULT);
            Assert.True(new VtpResult(1).Succeeded);
        }
    }
}
