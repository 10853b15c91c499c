/*
 * Thin managed views over native VtpControl data: broadcast-device info, connection-info objects,
 * four log-configuration blocks, application channel assignments, and the network-adapter list
 * with its enumerator. Property getters and setters read or write native memory directly on each
 * access, so the managed objects cache nothing. The log configs store the level as the first int
 * of their block and a component mask as the second uint. Native() accessors cast the shared
 * mObject pointer to the concrete interface type. The list and adapter wrappers release native
 * resources through Dispose.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;

using VtpControl;
using msclr.interop;

/////////////////////////////////////////////
/// VBroadcastDevice
namespace Vector.VTP.Control
{
	public partial class VBroadcastDevice : BroadcastDeviceBase
	{
		/// <summary>
		/// Read-only; there is no setter, so device data can only come from the native side.
		/// </summary>
		public unsafe uint IpV4Address
		{
			get { return mNative->IpV4Address	; }
		}
		public unsafe uint IpV4Mask
		{
			get { return mNative->IpV4Mask	; }
		}
		public unsafe string Hostname
		{
			// Each read copies the null-terminated native buffer into a new managed string, so
			// repeated reads allocate again.
			get { return new string(mNative->Hostname)	; }
		}
		public unsafe string Description
		{
			get { return new string(mNative->Description)	; }
		}
		public VBroadcastDevice(){}	}
}
/////////////////////////////////////////////
/// IConnectionInfo
namespace Vector.VTP.Control
{
	public abstract partial class IConnectionInfo : IObject, System.IEquatable<IConnectionInfo>
	{
		public unsafe VtpControl.IConnectionInfo* Native()
		{
		// Uses the same mObject pointer as the base object, cast to the connection interface; the
		// subclasses cast it to their narrower interface types.
		return ((VtpControl.IConnectionInfo*)mObject);
		}
	public override bool Equals(object other)
	{
		// Other IConnectionInfo instances go to the typed Equals; null or any other type compares
		// unequal.
		IConnectionInfo otherInfo = other as IConnectionInfo; if(otherInfo != null) { return Equals(otherInfo); }
		return false;
	}	}
}
/////////////////////////////////////////////
/// IUsbConnectionInfo
namespace Vector.VTP.Control
{
	public partial class IUsbConnectionInfo : IConnectionInfo
	{
		public unsafe VtpControl.IUsbConnectionInfo* Native()
		{
		return ((VtpControl.IUsbConnectionInfo*)mObject);
		}	}
}
/////////////////////////////////////////////
/// INetworkConnectionInfo
namespace Vector.VTP.Control
{
	public partial class INetworkConnectionInfo : IConnectionInfo
	{
		public unsafe VtpControl.INetworkConnectionInfo* Native()
		{
		return ((VtpControl.INetworkConnectionInfo*)mObject);
		}	}
}
/////////////////////////////////////////////
/// IInternetConnectionInfo
namespace Vector.VTP.Control
{
	public partial class IInternetConnectionInfo : IConnectionInfo
	{
		public unsafe VtpControl.IInternetConnectionInfo* Native()
		{
		return ((VtpControl.IInternetConnectionInfo*)mObject);
		}	}
}
/////////////////////////////////////////////
/// ChannelLogConfig
namespace Vector.VTP.Control
{
	public class ChannelLogConfig : ChannelLogBase
	{
		public unsafe VLogLevel Level
		{
			// The level is the int at index 0 of the native block, cast to VLogLevel; whatever int
			// is stored there is returned, even if no enum member matches it.
			get{ return (VLogLevel)((int*)mNative)[0] ; }
			set{((int*)mNative)[0] = (int)value ;}
		}
		public unsafe uint Components
		{
			// Components is the uint at index 1, meaning bytes 4 to 7 of the block; the device,
			// network and service log configs below use the same layout.
			get{ return ((uint*)mNative)[1] ; }
			set{((uint*)mNative)[1] = value ;}
		}
		public ChannelLogConfig(){}	}
}
/////////////////////////////////////////////
/// DeviceLogConfig
namespace Vector.VTP.Control
{
	public class DeviceLogConfig : DeviceLogBase
	{
		public unsafe VLogLevel Level
		{
			get{ return (VLogLevel)((int*)mNative)[0] ; }
			set{((int*)mNative)[0] = (int)value ;}
		}
		public unsafe uint Components
		{
			get{ return ((uint*)mNative)[1] ; }
			set{((uint*)mNative)[1] = value ;}
		}
		public DeviceLogConfig(){}	}
}
/////////////////////////////////////////////
/// NetworkLogConfig
namespace Vector.VTP.Control
{
	public class NetworkLogConfig : NetworkLogBase
	{
		public unsafe VLogLevel Level
		{
			get{ return (VLogLevel)((int*)mNative)[0] ; }
			set{((int*)mNative)[0] = (int)value ;}
		}
		public unsafe uint Components
		{
			get{ return ((uint*)mNative)[1] ; }
			set{((uint*)mNative)[1] = value ;}
		}
		public NetworkLogConfig(){}	}
}
/////////////////////////////////////////////
/// ServiceLogConfig
namespace Vector.VTP.Control
{
	public class ServiceLogConfig : ServiceLogBase
	{
		public unsafe VLogLevel Level
		{
			get{ return (VLogLevel)((int*)mNative)[0] ; }
			set{((int*)mNative)[0] = (int)value ;}
		}
		public unsafe uint Components
		{
			get{ return ((uint*)mNative)[1] ; }
			set{((uint*)mNative)[1] = value ;}
		}
		public ServiceLogConfig(){}	}
}
/////////////////////////////////////////////
/// VAppChannelAssignment
namespace Vector.VTP.Control
{
	public class VAppChannelAssignment : ChannelAssignmentBase
	{
		public unsafe string AppName
		{
			get { return new string(mNative->AppName)	; }
			set
			{
				// Capacity of the native AppName buffer, passed to strcpy_s as the destination
				// size.
				uint				SIZE 	= 64;
				// Converts the string to ANSI in unmanaged memory so strcpy_s can copy a
				// null-terminated byte string; the temporary buffer is freed right after the copy.
				IntPtr				ansi 	= System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(value);
				NativeInterop.strcpy_s(mNative->AppName, SIZE, (sbyte*)ansi.ToPointer());
				System.Runtime.InteropServices.Marshal.FreeHGlobal(ansi);
			}
		}
		public unsafe uint AppChannelIdx
		{
			get { return mNative->AppChannelIdx	; }
			set { mNative->AppChannelIdx = value;}
		}
		public unsafe VXlBusType BusType
		{
			// Casts between the managed and native enum types by numeric value, so both enums must
			// keep matching values; the same holds for HwType below.
			get { return (VXlBusType)mNative->BusType	; }
			set { mNative->BusType = (XLbusType)value;}
		}
		public unsafe VXlHwType HwType
		{
			get { return (VXlHwType)mNative->HwType	; }
			set { mNative->HwType = (XL_HWTYPE)value;}
		}
		public unsafe uint HwIndex
		{
			get { return mNative->HwIndex	; }
			set { mNative->HwIndex = value;}
		}
		public unsafe uint HwChannel
		{
			get { return mNative->HwChannel	; }
			set { mNative->HwChannel = value;}
		}
		public VAppChannelAssignment(){}
	}
}

/////////////////////////////////////////////
/// VtpAppChannelAssignmentList
namespace Vector.VTP.Control
{
	public class VtpAppChannelAssignmentEnumerator : AppChannelEnumeratorBase
	{
	public unsafe VtpAppChannelAssignmentEnumerator(VtpControl.IAppChannelAssignmentList* list) : base(list){}}}

namespace Vector.VTP.Control
{
	public class VtpAppChannelAssignmentList : AppChannelListBase
	{
	public unsafe VtpAppChannelAssignmentList(VtpControl.IAppChannelAssignmentList* list) : base(list){}}}

/////////////////////////////////////////////
/// IAdvancedNetworkParameters
namespace Vector.VTP.Control
{
	public partial class IAdvancedNetworkParameters : IObject, System.IDisposable
	{
		private unsafe VtpControl.IAdvancedNetworkParameters* mAdvancedParameters;
		protected virtual void Dispose(bool disposing)
		{
		// Release goes through finalizeObject whether or not disposing is set; INetworkAdapter
		// below follows the same pattern.
		finalizeObject();
		}
		public void Dispose(){Dispose(true);GC.SuppressFinalize(this);}
	}
}
/////////////////////////////////////////////
/// INetworkAdapter
namespace Vector.VTP.Control
{
	public partial class INetworkAdapter : IObject, System.IDisposable
	{
		private unsafe VtpControl.INetworkAdapter* mAdapter;
		protected virtual void Dispose(bool disposing)
		{
		finalizeObject();
		}
		public void Dispose(){Dispose(true);GC.SuppressFinalize(this);}
	}
}
/////////////////////////////////////////////
/// NetworkAdapterCursor
namespace Vector.VTP.Control
{
	public partial class NetworkAdapterCursor : System.Collections.Generic.IEnumerator<INetworkAdapter>
	{
		protected unsafe NetworkAdapterNativeEnumerator* mEnumerator;
		protected int id;
		object System.Collections.IEnumerator.Current
		{
			// The non-generic Current forwards to the typed Current.
			get { return Current; }
		}
		public virtual unsafe bool MoveNext()
		{
		// The native enumerator is passed to MoveNext as an iterator pointer; a false result ends
		// enumeration.
		return NativeInterop.MoveNext((NetworkAdapterNativeIterator*)mEnumerator);
		}
		/// <summary>
		/// Writes -1 into the int four bytes into the native enumerator state, returning it to its
		/// starting position for the next MoveNext.
		/// </summary>
		public virtual unsafe void Reset()
		{
		*(int*)((byte*)mEnumerator + 4) = -1;
		}
		protected virtual void Dispose(bool disposing)
		{
		Cleanup();
		}
		public void Dispose(){Dispose(true);GC.SuppressFinalize(this);}
	}
}
/////////////////////////////////////////////
/// VtpNetworkAdapterEnumerator
namespace Vector.VTP.Control
{
	public class VtpNetworkAdapterEnumerator : NetworkAdapterCursor
	{
	public unsafe VtpNetworkAdapterEnumerator(VtpControl.INetworkAdapterList* list) : base(list){}}}

/// Generic IEnumerable conversion
namespace Vector.VTP.Control
{
	public partial class VtpNetworkAdapterList : System.Collections.Generic.IEnumerable<INetworkAdapter>, System.IDisposable
	{
		/// <summary>
		/// Public native holder; enumeration reads its mNativeList field, so it must point at a
		/// valid list before GetEnumerator is called.
		/// </summary>
		public unsafe NativeNetworkAdapterList* mNative;
		/// <summary>
		/// Every call wraps the same native list in a new enumerator; dispose it after use, which
		/// foreach does.
		/// </summary>
		public virtual unsafe System.Collections.Generic.IEnumerator<INetworkAdapter> GetEnumerator() { return new VtpNetworkAdapterEnumerator(mNative->mNativeList);}
		public virtual System.Collections.IEnumerator GetEnumerator2() {return GetEnumerator();}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator2(); }
		/// <summary>
		/// Releases through finalizeObject whether or not disposing is set.
		/// </summary>
		protected virtual void Dispose(bool disposing){ finalizeObject(); }
		public void Dispose(){Dispose(true);GC.SuppressFinalize(this);}
	}
}
