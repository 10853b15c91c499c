/*
 * Reads process details straight from fixed byte offsets in the mNative block inherited from the
 * base class. Nothing is cached, so every property get reads native memory again.
 */
using System;

namespace Vector.VTP.Control
{
	public class VAppProcessInformation : NativeProcessInfoBase
	{
		public unsafe Boolean IsRunning
		{
			get
			{
				// Any nonzero first byte counts as running.
				return *(byte*)mNative != 0;
			}
		}

		public unsafe Int32 ExitCode
		{
			get
			{
				return *(int*)((byte*)mNative + 4);
			}
		}

		public unsafe Int32 ProcessId
		{
			get
			{
				return *(int*)((byte*)mNative + 1548);
			}
		}

		public unsafe VAppExecutableInformation Executable
		{get{
				// A new VAppExecutableInformation is built on each get. Alias and ExecPath are
				// read as null-terminated UTF-16 strings from offsets 8 and 518.
				VAppExecutableInformation info = new VAppExecutableInformation();
				info.Alias = new string((char*)((byte*)mNative + 8));
				// The uint cast of the int at offset 1544 keeps its bits, so -1 becomes
				// 4294967295.
				info.ExecPath = new string((char*)((byte*)mNative + 518));
				// StartOptions copies on every get, so the start configuration is built first and then assigned.
				info.StartOptions = new VAppExecutableStartConfiguration((VAutostartMode)(*(int*)((byte*)mNative + 1028)), new string((char*)((byte*)mNative + 1032)), (uint)(*(int*)((byte*)mNative + 1544)));
				return info;
			}
		}

		public VAppProcessInformation()
		{
		}
	}
}
