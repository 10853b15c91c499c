// The other half of VtpApplicationSetupInfo: what an installation package sets up (IVtpApplicationSetupInfo).
using System;

namespace Vector.VTP.Control
{
    public partial class VtpApplicationSetupInfo
    {
        /// <summary>
        /// The create call writes the new object into the local, its result goes to
        /// NativeInterop.Check, and only then is the pointer stored in mNative.
        /// </summary>
        public unsafe VtpApplicationSetupInfo()
        {
            VtpControl.IVtpApplicationSetupInfo* setupInfo = null;
            NativeInterop.Check(NativeInterop.CreateVtpApplicationSetupInfo(&setupInfo));
            mNative = setupInfo;
        }

        ~VtpApplicationSetupInfo()
        {
            Dispose(false);
        }

        private unsafe void ReleaseNative()
        {
            // Releases the setup info object and clears the pointer so it is released once through
            // this path.
            NativeInterop.ReleaseObject(mNative);
            mNative = null;
        }

        /// <summary>
        /// Reads the vtable again on each use, from the object in mNative.
        /// </summary>
        private unsafe VtpControl.IVtpApplicationSetupInfo.Vtbl* Slots
        {
            get { return mNative->lpVtbl; }
        }

        public unsafe VtpResult SetApplicationId(string applicationId)
        {
            // fixed pins the string and gives a pointer to its first UTF-16 char, or null for a
            // null string. The pointer is valid only inside the block, so only for the duration of
            // the slot call.
            fixed (char* text = applicationId)
            {
                return Slots->SetApplicationId(mNative, text);
            }
        }

        public unsafe VtpResult SetDisplayName(string displayName)
        {
            fixed (char* text = displayName)
            {
                return Slots->SetDisplayName(mNative, text);
            }
        }

        public unsafe VtpResult SetAppInstallPartition(VInstallationPartition partition)
        {
            // The enum goes in as a plain int, as enums do across this interface.
            return Slots->SetAppInstallPartition(mNative, (int)partition);
        }

        public unsafe VtpResult SetInstallationFolder(string folder)
        {
            fixed (char* text = folder)
            {
                return Slots->SetInstallationFolder(mNative, text);
            }
        }

        public unsafe VtpResult SetApplicationVersion(Version version)
        {
            // The converted version lives on the stack, so its address is good for this call only.
            VtpControl.VVersionInfo native = NativeInterop.FromVersion(version);
            return Slots->SetApplicationVersion(mNative, &native);
        }

        public unsafe VtpResult AddExecutable(VAppExecutableInformation executable)
        {
            return Slots->AddExecutable(mNative, executable.Native());
        }

        public unsafe VtpResult SetPluginSubfolder(string subfolder)
        {
            fixed (char* text = subfolder)
            {
                return Slots->SetPluginSubfolder(mNative, text);
            }
        }

        public unsafe VtpResult AddRegistryEntry(VRegistryValue value)
        {
            return Slots->AddRegistryEntry(mNative, value.Native());
        }

        public unsafe VtpResult EnableExclusiveModeForSetup()
        {
            return Slots->EnableExclusiveModeForSetup(mNative);
        }

        public unsafe VtpResult AddAdditionalFolder(string path, bool writeFilterExclusion)
        {
            fixed (char* text = path)
            {
                // A bool goes in as an int, so true becomes 1 and false becomes 0.
                return Slots->AddAdditionalFolder(mNative, text, writeFilterExclusion ? 1 : 0);
            }
        }

        public unsafe VtpResult SetPostInstallExe(string path)
        {
            fixed (char* text = path)
            {
                return Slots->SetPostInstallExe(mNative, text);
            }
        }

        /// <summary>Adds a file of the package: its path here and its path relative to the installation folder.</summary>
        public unsafe VtpResult AddSourceFile(string sourcePath, string relativeTarget)
        {
            // Both strings stay pinned together for the one call, and the order of the fixed
            // statements does not matter.
            fixed (char* source = sourcePath)
            fixed (char* target = relativeTarget)
            {
                return Slots->AddSourceFile(mNative, source, target);
            }
        }
    }

    public partial class IDiscoveryResult
    {
        public unsafe IDiscoveryResult(VtpControl.IDiscoveryResult* result)
            : base((VtpControl.IObject*)result)
        {
            mResult = result;
        }
    }
}
