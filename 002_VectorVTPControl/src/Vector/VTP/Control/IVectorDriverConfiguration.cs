/*
 * Copies the device's XL driver tables from the native interface into managed structs. The common
 * config reports the device and channel totals and the byte size of each row. The device and
 * channel reads take a requested row count and row size, allocate a native buffer for that many
 * rows, and let the slot fill it and write back the size and count it used. They then copy that
 * many rows out and free the buffer. Assignments for a single driver channel come back as a
 * wrapped list.
 */
using System;

namespace Vector.VTP.Control
{
    /// <summary>The device's XL driver configuration: totals, device rows, channel rows and channel assignments.</summary>
    public class IVectorDriverConfiguration : IObject
    {
        public unsafe IVectorDriverConfiguration(VtpControl.IVectorDriverConfiguration* configuration)
            : base((VtpControl.IObject*)configuration)
        {
        }

        public unsafe VtpControl.IVectorDriverConfiguration* Native()
        {
            return (VtpControl.IVectorDriverConfiguration*)mObject;
        }

        public unsafe VtpResult GetXlCommonDriverConfig(out CommonDrvStruct config)
        {
            VtpControl.VXlCommonDrvConfig native = default(VtpControl.VXlCommonDrvConfig);
            int hr = Native()->lpVtbl->GetXlCommonDriverConfig(Native(), &native);
            // The struct is copied whatever the status, so a failed call gives all-zero totals.
            config = new CommonDrvStruct { deviceCount = native.deviceCount, channelCount = native.channelCount, deviceCfgSizeDll = native.deviceCfgSizeDll, channelCfgSizeDll = native.channelCfgSizeDll };
            return hr;
        }

        /// <summary>Reads count device rows of cfgSize bytes; both return the library's values.</summary>
        public unsafe VtpResult GetXlDeviceDriverConfig(out DeviceDrvStruct[] rows, ref int cfgSize, ref int count)
        {
            // A negative count is clamped to 0, and the buffer always holds at least one row. For
            // example, count 3 allocates three rows, while count -2 asks for 0 rows in a one-row
            // buffer.
            int size = cfgSize, number = Math.Max(count, 0);
            VtpControl.VXlDeviceDrvConfig* native = (VtpControl.VXlDeviceDrvConfig*)NativeInterop.AllocNative((uint)(Math.Max(number, 1) * sizeof(VtpControl.VXlDeviceDrvConfig)));
            int hr = Native()->lpVtbl->GetXlDeviceDriverConfig(Native(), native, &size, &number);
            // The array length follows the count the slot wrote back, not the count that was
            // requested, and a negative status gives a null array.
            rows = hr >= 0 ? new DeviceDrvStruct[number] : null;
            for (int i = 0; hr >= 0 && i < number; i++)
            {
                // Row addresses step by the managed size of VXlDeviceDrvConfig, not by the cfgSize
                // the slot returns.
                VtpControl.VXlDeviceDrvConfig* row = native + i;
                rows[i] = new DeviceDrvStruct
                {
                    hwType = row->hwType, hwIndex = row->hwIndex, articleNumber = row->articleNumber, serialNumber = row->serialNumber,
                    channelStartIndex = row->channelStartIndex, channelCount = row->channelCount, name = new string(row->name),
                    driverVersion = ToVersionOrNull(&row->driverVersion), fwVersion = ToVersionOrNull(&row->fwVersion)
                };
            }
            // The buffer is freed on success and on failure alike, before size and count are
            // written back.
            NativeInterop.FreeNative(native, 0u);
            cfgSize = size;
            count = number;
            return hr;
        }

        /// <summary>Reads count channel rows of cfgSize bytes; both return the library's values.</summary>
        public unsafe VtpResult GetXlChannelDriverConfig(out ChannelDrvStruct[] rows, ref int cfgSize, ref int count)
        {
            int size = cfgSize, number = Math.Max(count, 0);
            s_xl_channel_drv_config_int* native = (s_xl_channel_drv_config_int*)NativeInterop.AllocNative((uint)(Math.Max(number, 1) * sizeof(s_xl_channel_drv_config_int)));
            int hr = Native()->lpVtbl->GetXlChannelDriverConfig(Native(), native, &size, &number);
            rows = hr >= 0 ? new ChannelDrvStruct[number] : null;
            for (int i = 0; hr >= 0 && i < number; i++)
            {
                // NativeInterop.ToChannelDrvStruct converts each channel row in the same way the
                // device loop above copies device rows inline.
                rows[i] = NativeInterop.ToChannelDrvStruct(native + i);
            }
            NativeInterop.FreeNative(native, 0u);
            cfgSize = size;
            count = number;
            return hr;
        }

        /// <summary>The application channels assigned to one driver channel.</summary>
        public unsafe VtpResult GetAppChannelAssignments(uint channelIndex, out VtpAppChannelAssignmentList assignments)
        {
            VtpControl.IAppChannelAssignmentList* list = null;
            int hr = Native()->lpVtbl->GetAppChannelAssignments(Native(), channelIndex, &list);
            assignments = list != null ? new VtpAppChannelAssignmentList(list) : null;
            return hr;
        }

        private static unsafe Version ToVersionOrNull(VtpControl.VVersionInfo* version)
        {
            return version->Major == 0 && version->Minor == 0 && version->Build == 0 && version->Patch == 0 ? null : NativeInterop.ToVersion(version);
        }
    }
}
