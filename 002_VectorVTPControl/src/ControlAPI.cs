/*
 * Wraps natively allocated records from the VTP control interface in managed classes whose
 * properties read and write fields at fixed byte offsets through the pointer mNative. Strings sit
 * inline as NUL-terminated UTF-16 or 8-bit text, and setters write them back with a character cap
 * through NativeInterop.CopyWide or CopyAnsi; flags are single bytes tested against zero. The
 * three Native*Base classes allocate their block with NativeInterop.AllocNative in the constructor
 * and free it in Dispose or the finalizer, and derived constructors free it early if setting an
 * initial field throws. VtpResult carries an HRESULT-style status code, and the list and
 * enumerator subclasses pass a native list pointer to their bases.
 */
namespace Vector.VTP.Control
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds one 32-bit status code, with implicit conversions both ways so an int result can be
    /// assigned to a VtpResult and a VtpResult used wherever an int is expected.
    /// </summary>
    public class VtpResult
    {
        // Methods
        public VtpResult(VtpResult r)
        {
            // Goes through the implicit int conversion, which reads r.mValue, so a null r throws
            // NullReferenceException.
            mValue = (int) r;            
        }

        public VtpResult(int hr)
        {
            mValue = hr;
        }

        public static implicit operator VtpResult(int hr)
        {
            return new VtpResult(hr);
        }

        public static implicit operator int(VtpResult hr)
        {
            return hr.mValue;
        }

        [SpecialName]
        public VtpResult op_Assign(int hr)
        {
            // Builds a fresh instance from hr and leaves this one unchanged.
            return new VtpResult(hr);
        }

        // Properties
        public bool Succeeded
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Sign test: any code with the top bit set is negative and counts as failure,
                // while zero and positive codes succeed; for example 1 succeeds and
                // unchecked((int)0x80000000) fails.
                return mValue >= 0;
            }
        }

        public uint HRESULT
        {
            get
            {
                // Reinterprets the same 32 bits as unsigned, so -1 comes back as 0xFFFFFFFF and no
                // bits are lost.
                return (uint) mValue;
            }
        }

        // Fields
        private int mValue;
    }
    /// <summary>
    /// Record layout: three NUL-terminated 8-bit strings at bytes 0, 64 and 192, then a flag byte
    /// at 256, so the subtype area spans 128 bytes and the version area 64.
    /// </summary>
    public class VImageInformation : ImageInfoHandle
    {
        // Properties
        public unsafe string ImageType
        {
            get
            {
                // Reads bytes up to the first zero with no length bound, so the native record must
                // hold a terminator inside the field.
                return new String((sbyte*) mNative);
            }
        }

        public unsafe string ImageSubType
        {
            get
            {
                return new String((sbyte*) ((byte*) mNative + 0x40));
            }
        }

        public unsafe string ImageVersion
        {
            get
            {
                return new String((sbyte*) ((byte*) mNative + 0xc0));
            }
        }

        public unsafe bool IsVectorImage
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (*((sbyte*) ((byte*) mNative + 0x100)) != 0);
            }
        }
    }
    /// <summary>
    /// OS record layout: version text at byte 0, type text at 64 and a one-byte flag at 128.
    /// </summary>
    public class VOsInformation : OsInfoHandle
    {
        // Properties
        public unsafe string OsVersion
        {
            get
            {
                return new String((sbyte*) mNative);
            }
        }

        public unsafe string OsType
        {
            get
            {
                return new String((sbyte*) ((byte*) mNative + 0x40));
            }
        }

        public unsafe bool RemoteDesktopEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (*((sbyte*) ((byte*) mNative + 0x80)) != 0);
            }
        }
    }
    /// <summary>
    /// Adapter record layout: 8-bit description filling bytes 0 to 255, then three 32-bit values at
    /// 256, 260 and 264 and a flag byte at 268; setters write straight into native memory without
    /// checks.
    /// </summary>
    public class VIpv4Adapter : Ipv4AdapterHandle
    {
        // Properties
        public unsafe string Description
        {
            get
            {
                return new String((sbyte*) mNative);
            }
        }

        public unsafe uint Ipv4Address
        {
            get
            {
                // Returns the raw stored uint; no byte-order conversion happens here, so the value
                // keeps whatever order the native record uses.
                return *((uint*) ((byte*) mNative + 0x100));
            }
            set
            {
                *((uint*) ((byte*) mNative + 0x100)) = value;
            }
        }

        public unsafe uint Ipv4Netmask
        {
            get
            {
                return *((uint*) ((byte*) mNative + 260));
            }
            set
            {
                *((uint*) ((byte*) mNative + 260)) = value;
            }
        }

        public unsafe uint Ipv4Gateway
        {
            get
            {
                return *((uint*) ((byte*) mNative + 0x108));
            }
            set
            {
                *((uint*) ((byte*) mNative + 0x108)) = value;
            }
        }

        public unsafe bool DhcpEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // The getter tests the byte for nonzero, while the setter writes a CLR bool, which
                // occupies a single byte holding 1 or 0.
                return (*((sbyte*) ((byte*) mNative + 0x10c)) != 0);
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                *((bool*) ((byte*) mNative + 0x10c)) = value;
            }
        }
    }
    /// <summary>
    /// File record layout: UTF-16 path from byte 0, taking up to 512 bytes, followed by the size at
    /// byte 512.
    /// </summary>
    public class VFileItem : FileItemHandle
    {
        // Properties
        public unsafe string Path
        {
            get
            {
                return new String((char*) mNative);
            }
        }

        public unsafe ulong Size
        {
            get
            {
                // Reads a 32-bit unsigned value and zero-extends it, so Size as returned here
                // never exceeds uint.MaxValue.
                return *((uint*) ((byte*) mNative + 0x200));
            }
        }
    }
    /// <summary>
    /// Registry record layout: root code at 0, UTF-16 key at 4, UTF-16 name at 0x202, 8-bit value
    /// text at 0x302, type code at 900 and view code at 904 (0x388).
    /// </summary>
    public class VRegistryValue : RegistryValueHandle
    {
        // Properties
        public unsafe VRegistryRoot Root
        {
            get
            {
                // Plain cast without a range check, so an int the enum does not define comes back
                // as an unnamed enum value.
                return (VRegistryRoot) (*((int*) mNative));
            }
            set
            {
                *((int*) mNative) = (int) value;
            }
        }

        public unsafe string Key
        {
            get
            {
                return new String((char*) ((byte*) mNative + 4));
            }
            set
            {
                // The cap is in characters: 255 UTF-16 chars are 510 bytes, so Key ends at 4 + 510
                // = 0x202, where Name starts.
                NativeInterop.CopyWide((char*) ((byte*) mNative + 4), 255, value);
            }
        }

        public unsafe string Name
        {
            get
            {
                return new String((char*) ((byte*) mNative + 0x202));
            }
            set
            {
                // 128 chars times 2 bytes is 256 bytes, so Name ends at 0x202 + 256 = 0x302, where
                // Value starts.
                NativeInterop.CopyWide((char*) ((byte*) mNative + 0x202), 128, value);
            }
        }

        public unsafe string Value
        {
            get
            {
                return new String((sbyte*) ((byte*) mNative + 0x302));
            }
            set
            {
                // Value is 8-bit text capped at 130 bytes, so it ends at 0x302 + 130 = 900,
                // exactly where Type begins.
                NativeInterop.CopyAnsi((sbyte*) ((byte*) mNative + 0x302), 130, value);
            }
        }

        public unsafe VRegistryValueType Type
        {
            get
            {
                return (VRegistryValueType) (*((int*) ((byte*) mNative + 900)));
            }
            set
            {
                *((int*) ((byte*) mNative + 900)) = (int) value;
            }
        }

        public unsafe VRegistryView View
        {
            get
            {
                return (VRegistryView) (*((int*) ((byte*) mNative + 0x388)));
            }
            set
            {
                *((int*) ((byte*) mNative + 0x388)) = (int) value;
            }
        }
    }
    /// <summary>
    /// Plugin record layout: UTF-16 path from byte 0 and an existence flag byte at 0x1FE (510),
    /// directly after 255 UTF-16 characters.
    /// </summary>
    public class VAppPluginInformation : AppPluginHandle
    {
        // Properties
        public unsafe string Path
        {
            get
            {
                return new String((char*) mNative);
            }
        }

        public unsafe bool Exists
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (*((sbyte*) ((byte*) mNative + 0x1fe)) != 0);
            }
        }
    }
    /// <summary>
    /// Four 64-bit counts at bytes 0, 8, 16 and 24, read as signed longs and reinterpreted as
    /// unsigned, so a negative stored value shows up as a very large number.
    /// </summary>
    public class VDiskSpaceInfo : DiskSpaceHandle
    {
        // Properties
        public unsafe ulong SystemPartitionTotal
        {
            get
            {
                return (ulong) (*((long*) mNative));
            }
        }

        public unsafe ulong SystemPartitionFree
        {
            get
            {
                return (ulong) (*((long*) ((byte*) mNative + 8)));
            }
        }

        public unsafe ulong DataPartitionTotal
        {
            get
            {
                return (ulong) (*((long*) ((byte*) mNative + 0x10)));
            }
        }

        public unsafe ulong DataPartitionFree
        {
            get
            {
                return (ulong) (*((long*) ((byte*) mNative + 0x18)));
            }
        }
    }
    /// <summary>
    /// Three consecutive flag bytes at offsets 0, 1 and 2, each true when nonzero.
    /// </summary>
    public class VHormState : HormStateHandle
    {
        // Properties
        public unsafe bool HormSupported
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (*((byte*) mNative) != 0);
            }
        }

        public unsafe bool HormEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (*((byte*) mNative + 1) != 0);
            }
        }

        public unsafe bool ResumedFromHorm
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (*((byte*) mNative + 2) != 0);
            }
        }
    }
    /// <summary>
    /// Owns one native start-configuration block that lives from construction until Dispose or
    /// finalization; derived property accessors read and write it through mNative.
    /// </summary>
    public class NativeStartConfigBase : IDisposable
    {
        // Methods
        public unsafe NativeStartConfigBase()
        {
            // The block is allocated even by the parameterless path, because derived constructors
            // write into it as soon as their bodies run.
            mNative = (VtpControl.VAppExecutableStartConfiguration*) NativeInterop.AllocNative((uint) sizeof(VtpControl.VAppExecutableStartConfiguration));
        }

        ~NativeStartConfigBase()
        {
            this.Dispose(false);
        }

        private unsafe void ReleaseNative()
        {
            // The size passed, 520, equals the derived layout's RestartOn offset 0x204 plus its 4
            // bytes.
            NativeInterop.FreeNative(mNative, 520u);
            // After the free, Native() returns null rather than the address of released memory.
            mNative = null;
        }

        /// <summary>
        /// Hands out the raw pointer without copying; it stays valid only until this object is
        /// disposed or finalized, and VAppExecutableInformation.StartOptions dereferences it.
        /// </summary>
        public unsafe VtpControl.VAppExecutableStartConfiguration* Native()
        {
            return mNative;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing and finalizer paths release in the same way, since the only resource
            // is unmanaged memory.
            this.ReleaseNative();
        }

        public void Dispose()
        {
            this.Dispose(true);
            // The block is already freed, so the finalizer would have nothing left to release.
            GC.SuppressFinalize(this);
        }

        // Fields
        protected unsafe VtpControl.VAppExecutableStartConfiguration* mNative;
    }
    /// <summary>
    /// Start-configuration layout: mode int at 0, UTF-16 arguments at 4 capped at 256 chars (512
    /// bytes), and RestartOn at 4 + 512 = 0x204.
    /// </summary>
    public class VAppExecutableStartConfiguration : NativeStartConfigBase
    {
        // Methods
        public unsafe VAppExecutableStartConfiguration(VAutostartMode autoStartMode, string CmdLineArgs, uint restartOn)
        {
            // Stays false if any assignment throws; the finally block then frees the native block
            // at once, because the caller never receives a reference it could dispose.
            bool constructed = false;
            try
            {                
                *((int*) mNative) = (int) autoStartMode;
                this.CmdLineArgs = CmdLineArgs;
                *((uint*) ((byte*) mNative + 0x204)) = restartOn;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Leaves the fields as the base allocation left them; StartOptions' getter uses this path
        /// and then fills each field.
        /// </summary>
        public VAppExecutableStartConfiguration()
        {
        }

        // Properties
        public unsafe VAutostartMode AutoStartMode
        {
            get
            {
                return (VAutostartMode) (*((int*) mNative));
            }
            set
            {
                *((int*) mNative) = (int) value;
            }
        }

        public unsafe string CmdLineArgs
        {
            get
            {
                return new String((char*) ((byte*) mNative + 4));
            }
            set
            {
                NativeInterop.CopyWide((char*) ((byte*) mNative + 4), 256, value);
            }
        }

        public unsafe uint RestartOn
        {
            get
            {
                return *((uint*) ((byte*) mNative + 0x204));
            }
            set
            {
                *((uint*) ((byte*) mNative + 0x204)) = value;
            }
        }
    }
    public class NativeExecutableInfoBase : IDisposable
    {
        // Methods
        public unsafe NativeExecutableInfoBase()
        {
            mNative = (VtpControl.VAppExecutableInformation*) NativeInterop.AllocNative((uint) sizeof(VtpControl.VAppExecutableInformation));
        }

        ~NativeExecutableInfoBase()
        {
            this.Dispose(false);
        }

        private unsafe void ReleaseNative()
        {
            NativeInterop.FreeNative(mNative, 1540u);
            mNative = null;
        }

        public unsafe VtpControl.VAppExecutableInformation* Native()
        {
            return mNative;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            this.ReleaseNative();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Fields
        protected unsafe VtpControl.VAppExecutableInformation* mNative;
    }
    /// <summary>
    /// Executable record layout: Alias at 0 (255 chars, 510 bytes), ExecPath at 0x1FE ending at
    /// 0x3FC, then an embedded start configuration whose arguments land at 0x3FC + 4 = 0x400 and
    /// RestartOn at 0x3FC + 0x204 = 0x600; 0x600 + 4 = 1540 is the size freed.
    /// </summary>
    public class VAppExecutableInformation : NativeExecutableInfoBase
    {
        // Methods
        public VAppExecutableInformation(string alias, string execPath, VAppExecutableStartConfiguration startOptions)
        {
            bool constructed = false;
            try
            {		        
                this.Alias = alias;
                this.ExecPath = execPath;
                // The setter dereferences startOptions.Native(), so startOptions must be non-null
                // and undisposed; the bytes are copied, so the caller keeps ownership and may
                // dispose it afterwards.
                this.StartOptions = startOptions;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        public VAppExecutableInformation()
        {
        }

        // Properties
        public unsafe string Alias
        {
            get
            {
                return new String((char*) mNative);
            }
            set
            {
                NativeInterop.CopyWide((char*) mNative, 255, value);
            }
        }

        public unsafe string ExecPath
        {
            get
            {
                return new String((char*) ((byte*) mNative + 0x1fe));
            }
            set
            {
                NativeInterop.CopyWide((char*) ((byte*) mNative + 0x1fe), 255, value);
            }
        }

        public unsafe VAppExecutableStartConfiguration StartOptions
        {
            get
            {
                // Each read returns a new object with its own native block, which the caller owns
                // and should dispose; edits to it are not written back into this record.
                VAppExecutableStartConfiguration config = new VAppExecutableStartConfiguration();
                // Fields are taken from the embedded block at 0x3FC, shifted by the same offsets
                // the standalone configuration uses.
                config.CmdLineArgs = new String((char*) ((byte*) mNative + 0x400));
                config.RestartOn = *((uint*) ((byte*) mNative + 0x600));
                config.AutoStartMode = (VAutostartMode) (*((int*) ((byte*) mNative + 0x3fc)));
                return config;
            }
            set
            {
                // Copies the whole start configuration into the embedded block at 0x3FC.
                *((VtpControl.VAppExecutableStartConfiguration*) ((byte*) mNative + 0x3fc)) = *value.Native();
            }
        }
    }
    /// <summary>
    /// Same ownership pattern as the other native bases, for a process-information block released
    /// with a size of 1584.
    /// </summary>
    public class NativeProcessInfoBase : IDisposable
    {
        // Methods
        public unsafe NativeProcessInfoBase()
        {
            mNative = (VtpControl.VAppProcessInformation2*) NativeInterop.AllocNative((uint) sizeof(VtpControl.VAppProcessInformation2));
        }

        ~NativeProcessInfoBase()
        {
            this.Dispose(false);
        }

        private unsafe void ReleaseNative()
        {
            NativeInterop.FreeNative(mNative, 1584u);
            mNative = null;
        }

        public unsafe VtpControl.VAppProcessInformation2* Native()
        {
            return mNative;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            this.ReleaseNative();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Fields
        protected unsafe VtpControl.VAppProcessInformation2* mNative;
    }
    /// <summary>
    /// This and the other list and enumerator subclasses below only forward the native list pointer
    /// to their base constructor.
    /// </summary>
    public class VtpFileItemEnumerator : FileItemEnumerator
    {
        // Methods
        public unsafe VtpFileItemEnumerator(VtpControl.IFileList* list)
            : base(list)
        {
        }
    }
    public class VFileList : FileItemCollection
    {
        // Methods
        public unsafe VFileList(VtpControl.IFileList* list)
            : base(list)
        {
        }
    }
    /// <summary>
    /// Path record layout: UTF-16 path from byte 0 and a write-filter exclusion flag byte at 512.
    /// </summary>
    public class VPathItem : PathItemHandle
    {
        // Properties
        public unsafe string Path
        {
            get
            {
                return new String((char*) mNative);
            }
        }

        public unsafe bool WriteFilterExclusion
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (*((sbyte*) ((byte*) mNative + 0x200)) != 0);
            }
        }
    }
    public class VtpPathItemEnumerator : PathItemEnumerator
    {
        // Methods
        public unsafe VtpPathItemEnumerator(VtpControl.IPathList* list)
            : base(list)
        {
        }
    }
    public class VPathList : PathItemCollection
    {
        // Methods
        public unsafe VPathList(VtpControl.IPathList* list)
            : base(list)
        {
        }
    }
    public class VtpRegistryValueEnumerator : RegistryValueEnumerator
    {
        // Methods
        public unsafe VtpRegistryValueEnumerator(VtpControl.IRegistryValueList* list)
            : base(list)
        {
        }
    }
    public class VRegistryValueList : RegistryValueCollection
    {
        // Methods
        public unsafe VRegistryValueList(VtpControl.IRegistryValueList* list)
            : base(list)
        {
        }
    }
    public partial class ProcessInformationEnumeratorBase : IEnumerator<VAppProcessInformation>
    {
        // Methods
        ~ProcessInformationEnumeratorBase()
        {
            // Releases the native enumerator when Dispose was never called.
            this.Dispose(false);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool MoveNext()
        {
            // Advancing is delegated to NativeInterop.MoveNext, treating the process enumerator
            // handle as a generic NativeEnumeratorHandle.
            return NativeInterop.MoveNext((NativeEnumeratorHandle*) mEnumerator);
        }

        /// <summary>
        /// Writes -1 into the int at byte offset 4 of the handle, in line with IEnumerator's rule
        /// that Reset returns to before the first element.
        /// </summary>
        public virtual unsafe void Reset()
        {
            *((int*) ((byte*) mEnumerator + 4)) = -1;
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            this.ReleaseEnumerator();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Properties
        public virtual VAppProcessInformation Current
        {
            // Each access goes through ReadCurrent; the non-generic IEnumerator.Current below
            // returns this same value as object.
            get { return ReadCurrent(); }
        }

        object IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }

        // Fields
        protected unsafe ProcessEnumeratorHandle* mEnumerator;
        protected int id;
    }
    public class VtpProcessInformationEnumerator : ProcessInformationEnumeratorBase
    {
        // Methods
        public unsafe VtpProcessInformationEnumerator(VtpControl.IProcessInformationList* list)
            : base(list)
        {
        }
    }
    public class VProcessInformationList : ProcessInformationCollection
    {
        // Methods
        public unsafe VProcessInformationList(VtpControl.IProcessInformationList* list)
            : base(list)
        {
        }
    }
}
