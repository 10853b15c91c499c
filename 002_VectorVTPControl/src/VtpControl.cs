namespace Vector.VTP.Control
{

using System;
using System.Runtime.InteropServices;

public class VAppExecAutostartConfiguration: __AppExecAutostartConfiguration
{
	public VAutostartMode AutoStartMode
	{
		get
		{
			unsafe
			{
				// The managed VAutostartMode and the native VtpControl.VAutoStartMode are cast
				// directly in both directions, so their numeric values must stay in step.
				return (VAutostartMode) mNative->autoStartMode;
			}
		}
		set
		{
			unsafe
			{
				mNative->autoStartMode = (VtpControl.VAutoStartMode) value;
			}
		}
	}
	public bool Exclusive
	{
		get
		{
			unsafe
			{
				return mNative->exclusive;
			}
		}
		set
		{
			unsafe
			{
				mNative->exclusive = value;
			}
		}
	}
	public string ProgramOptions
	{
		get
		{
			unsafe
			{
				IntPtr result = (IntPtr) mNative->programOptions;
				// PtrToStringUni reads UTF-16 characters up to the first null character, and
				// returns null when the native pointer is null.
				return Marshal.PtrToStringUni(result);
			}
		}
	}
	public uint RestartOn
	{
		get
		{
			unsafe
			{
				return mNative->restartOn;
			}
		}
		set
		{
			unsafe
			{
				mNative->restartOn = value;
			}
		}
	}
}

public class VAppExecInformation : __AppExecInformation
{
	public string Path
	{
		get
		{
			unsafe
			{
				IntPtr result = (IntPtr) mNative->path;
				return Marshal.PtrToStringUni(result);
			}
		}
	}
	public System.Version FileVersion
	{
		get
		{
			// Joins the four FileVersion parts in major, minor, build, patch order; for example,
			// 3, 1, 0 and 7 give 3.1.0.7.
			return new System.Version(FileVersionMajor, FileVersionMinor, FileVersionBuild, FileVersionPatch);
		}
	}
}

public class VConnectionInfo : __ConnectionInfo
{
	/// <summary>
	/// Reads specialInfo through the layout that connectionType selects, then checks that layout's
	/// key field. A USB entry with hwType 0, an IP entry with address 0 or an empty hostname is
	/// invalid, and any other connection type returns false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsValid()
	{
		unsafe
		{
			VtpControl.VConnectionInfo* native;
			
			native = mNative;
			switch(native->connectionType) 
			{
			case (int) ConnectionType.Usb:
				return ((__USB*) &native->specialInfo)->hwType != 0;
			case (int) ConnectionType.IP:
				return ((__IP*) &native->specialInfo)->ipV4Address != 0;
			case (int) ConnectionType.Hostname:
				return ((__Hostname*) &native->specialInfo)->name[0] != '\0';
			default:
				return false;
			}
		}
	}
	public ConnectionType ConnectionType
	{
		get
		{
			unsafe
			{
				return (ConnectionType) mNative->connectionType;
			}
		}
	}
	public bool IsVtpCs
	{
		get
		{
			unsafe
			{
				return mNative->isVtpCs;
			}
		}
	}
	public uint UsbHwIndex
	{
		get
		{
			unsafe
			{
				// specialInfo is read as the USB layout whatever the connection type, so this
				// value only has meaning when ConnectionType is Usb.
				return ((__USB*) &mNative->specialInfo)->hwIndex;
			}
		}
	}
	public uint UsbHwType
	{
		get
		{
			unsafe
			{
				return ((__USB*) &mNative->specialInfo)->hwType;
			}
		}
	}
	public uint IpV4Address
	{
		get
		{
			unsafe
			{
				// Like Port, this reads specialInfo as the IP layout and only has meaning when
				// ConnectionType is IP.
				return ((__IP*) &mNative->specialInfo)->ipV4Address;
			}
		}
	}
	public ushort Port
	{
		get
		{
			unsafe
			{
				return ((__IP*) &mNative->specialInfo)->port;
			}
		}
	}
	public string Hostname
	{
		get
		{
			unsafe
			{
				IntPtr result = (IntPtr) ((__Hostname*) &mNative->specialInfo)->name;
				// The hostname is decoded as ANSI up to the first null byte, unlike the UTF-16
				// strings above.
				return Marshal.PtrToStringAnsi(result);
			}
		}
	}
	public bool IsConfiguredHost
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			unsafe
			{
				return ((__Hostname*) &mNative->specialInfo)->isConfigured;
			}
		}
	}
}


public class IDiscoveryResults2 : IObject
{
	private unsafe VtpControl.IDiscoveryResults2* mResults;

	public unsafe VtpControl.IDiscoveryResults2* Native()
	{
		return mResults;
	}
}
}
