/*
 * The view-model row for one mapping file and the devices it could be applied to. The selected
 * device index drives Valid, and SelectedDevice reads the device at that index. The constructor
 * turns a valid file into an invalid one, with the NoCompatibleDevice reason, when the device list
 * is empty. InitselectedDeviceIndex preselects the compatible device whose serial number matches
 * the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight;
using Vector.HardwareConfigurator.ConfigurationInterface.View;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Common
{
	public class MappingFileDevice : ObservableObject
	{
		private string mFullFileName;
		private uint mFileSerialNumber;
		public System.Collections.Generic.List<GUIXLChannelConfig> DevicesList { get; set; }
		public string DeviceName { get; set; }
		private int mSelectedDeviceIndex = -1;

		private bool mValid;
		public int SelectedDeviceIndex
		{
			get => mSelectedDeviceIndex;
			set
			{
				Set(ref mSelectedDeviceIndex, value);
				// Recomputed on every set: -1 means nothing is selected.
				Valid = mSelectedDeviceIndex != -1;
			}
		}

		public string FullFileName
		{
			get => mFullFileName;
			set => Set(ref mFullFileName, value);
		}

		public uint FileSerialNumber
		{
			get => mFileSerialNumber;
			set => Set(ref mFileSerialNumber, value);
		}

		/// <summary>
		/// Strips the folder, so "C:\cfg\a.xml" gives "a.xml".
		/// </summary>
		public string FileName => Path.GetFileName(mFullFileName);


		public bool Valid
		{
			get => mValid;
			set => Set(ref mValid, value);
		}


		private bool mIsFileValid;
		public bool IsFileValid
		{
			get => mIsFileValid;
			set => Set(ref mIsFileValid, value);
		}

		private string mError;
		public string Error
		{
			get => mError;
			set => Set(ref mError, value);
		}

		/// <summary>
		/// Stays Corrupted unless the constructor switches it to NoCompatibleDevice.
		/// </summary>
		private string mReason = ResourceView.Corrupted;
		public string Reason
		{
			get => mReason;
			set => Set(ref mReason, value);
		}

		/// <summary>
		/// Returns null for index -1 or for an index out of range.
		/// </summary>
		public GUIXLChannelConfig SelectedDevice => DevicesList.ElementAtOrDefault(SelectedDeviceIndex);


		public MappingFileDevice(string file, string deviceName, int serial, bool isValid, string error, List<GUIXLChannelConfig> devices)
		{
			FullFileName = file;
			// A negative serial wraps when cast, so -1 becomes 4294967295 and then fails
			// IsSerialNumberValid.
			FileSerialNumber = (uint)serial;
			DevicesList = devices;
			DeviceName = deviceName;
			IsFileValid = isValid;
			if (IsFileValid && DevicesList.Count == 0)
			{
				IsFileValid = false;
				Reason = ResourceView.NoCompatibleDevice;
			}
			Error = error;
		}


		public bool IsSerialNumberValid()
		{
			// The lower bound always holds for a uint, so only the six-digit upper limit decides.
			return FileSerialNumber >= 0 && FileSerialNumber <= 999999;
		}

		public void InitselectedDeviceIndex()
		{
			// If no device both matches the serial number and is compatible, IndexOf(null) yields
			// -1 and Valid becomes false.
			SelectedDeviceIndex = DevicesList.IndexOf(DevicesList.FirstOrDefault(x => x.SerialNumber == FileSerialNumber && x.IsCompatible));
		}
	}
}
