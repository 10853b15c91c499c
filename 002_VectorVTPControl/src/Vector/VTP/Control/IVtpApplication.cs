/*
 * Presents one installed application on the device as properties and actions, each forwarding to a
 * slot of the native application's vtable. Getters hide the status: text comes through
 * NativeInterop.ReadString, and flags and enum values come from locals that default to false or 0.
 * List getters either return null or wrap whatever pointer the slot wrote. Actions return the
 * slot's status, and the Start… calls fill a VAppProcessInformation created just before the call.
 * Uninstalling reports progress through a native handler that exists only for the duration of the
 * call.
 */
using System;

namespace Vector.VTP.Control
{
    /// <summary>An application installed on the device (IControlServiceClient.GetApplicationById or its list).</summary>
    public class IVtpApplication : IObject
    {
        public unsafe IVtpApplication(VtpControl.IVtpApplication* application)
            : base((VtpControl.IObject*)application)
        {
        }

        public unsafe VtpControl.IVtpApplication* Native()
        {
            return (VtpControl.IVtpApplication*)mObject;
        }

        private unsafe VtpControl.IVtpApplication.Vtbl* Slots
        {
            get { return Native()->lpVtbl; }
        }

        public unsafe string ApplicationId
        {
            // The ReadString status is dropped, so the caller cannot tell a failed read from a
            // real value.
            get { string id; NativeInterop.ReadString(Native(), Slots->GetApplicationId, out id); return id; }
        }

        public unsafe string DisplayName
        {
            get { string name; NativeInterop.ReadString(Native(), Slots->GetDisplayName, out name); return name; }
        }

        /// <summary>The version, or null when the application has none.</summary>
        public unsafe Version ApplicationVersion
        {
            get
            {
                VtpControl.VVersionInfo version = default(VtpControl.VVersionInfo);
                // A version is produced only when the status is exactly 0; any other status,
                // positive ones included, gives null.
                return Slots->GetApplicationVersion(Native(), NativeInterop.InitVersionInfo(&version)) == 0 ? NativeInterop.ToVersion(&version) : null;
            }
        }

        public unsafe bool IsHidden
        {
            // Stays false when the slot fails without writing; IsActive and IsExclusive behave the
            // same way.
            get { bool value = false; Slots->IsHidden(Native(), &value); return value; }
        }

        public unsafe bool IsActive
        {
            get { bool value = false; Slots->IsActive(Native(), &value); return value; }
        }

        public unsafe bool IsExclusive
        {
            get { bool value = false; Slots->IsExclusive(Native(), &value); return value; }
        }

        public unsafe VInstallationPartition AppInstallPartition
        {
            // A failed read leaves 0, which casts to VInstallationPartition.All.
            get { int value = 0; Slots->GetAppInstallPartition(Native(), &value); return (VInstallationPartition)value; }
        }

        public unsafe VAppPluginInformation PluginInformation
        {
            // The info object is created before the call so the slot can fill it, and it is
            // returned whatever the status.
            get { VAppPluginInformation info = new VAppPluginInformation(); Slots->GetPluginInformation(Native(), info.Native()); return info; }
        }

        /// <summary>The registry values the application installed, or null.</summary>
        public unsafe VRegistryValueList RegistryValueList
        {
            get
            {
                VtpControl.IRegistryValueList* list = null;
                // The list is wrapped only when the status is non-negative and a pointer was
                // written; otherwise the getter returns null.
                return Slots->GetRegistryValueList(Native(), &list) >= 0 && list != null ? new VRegistryValueList(list) : null;
            }
        }

        /// <summary>The application's processes on the device (empty when they cannot be read).</summary>
        public unsafe VProcessInformationList RemoteProcessInformationList
        {
            get
            {
                VtpControl.IProcessInformationList* list = null;
                Slots->GetRemoteProcessInformationList(Native(), &list);
                // The pointer is wrapped even when it is still null, so callers always get a list
                // object rather than null.
                return new VProcessInformationList(list);
            }
        }

        /// <summary>The application's executables (empty when they cannot be read).</summary>
        public unsafe VAppExecutableInformationList ListOfAvailableExecutables
        {
            get
            {
                VtpControl.IVAppExecutableInformationList* list = null;
                Slots->GetListOfAvailableExecutables(Native(), &list);
                return new VAppExecutableInformationList(list);
            }
        }

        public unsafe VtpResult Activate()
        {
            return Slots->Activate(Native());
        }

        public unsafe VtpResult Deactivate()
        {
            return Slots->Deactivate(Native());
        }

        /// <summary>Starts the executable of this alias with the arguments given.</summary>
        public unsafe VtpResult Start(string alias, string arguments, out VAppProcessInformation process)
        {
            // The process object is created before the strings are pinned, so it is set for the
            // caller even when the slot fails.
            process = new VAppProcessInformation();
            fixed (char* name = alias)
            fixed (char* args = arguments)
            {
                return Slots->Start(Native(), name, args, process.Native());
            }
        }

        public unsafe VtpResult StopAll()
        {
            return Slots->StopAll(Native());
        }

        public unsafe VtpResult StopAllAndStart(string alias, string arguments, out VAppProcessInformation process)
        {
            process = new VAppProcessInformation();
            fixed (char* name = alias)
            fixed (char* args = arguments)
            {
                // Stopping and starting happen in one slot call, so the caller sees a single
                // status for both steps.
                return Slots->StopAllAndStart(Native(), name, args, process.Native());
            }
        }

        public unsafe VtpResult GetStartOptions(string alias, out VAppExecutableStartConfiguration startOptions)
        {
            // As with Start, the configuration object exists before the call so the slot can fill
            // its native storage.
            startOptions = new VAppExecutableStartConfiguration();
            fixed (char* name = alias)
            {
                return Slots->GetStartOptions(Native(), name, startOptions.Native());
            }
        }

        public unsafe VtpResult ChangeRemoteStartBehavior(string alias, VAppExecutableStartConfiguration startOptions)
        {
            fixed (char* name = alias)
            {
                // The caller's configuration object is passed by its native pointer and is not
                // copied.
                return Slots->ChangeRemoteStartBehavior(Native(), name, startOptions.Native());
            }
        }

        /// <summary>Uninstalls the application; the handler hears the progress.</summary>
        public unsafe VtpResult StartRemoteUninstall(ProgressNotificationHandler handler)
        {
            VtpControl.IProgressNotificationHandler* progress = NativeInterop.CreateProgressHandler(handler);
            // The handler is created, passed and released in the same order as in the client's
            // Start… methods.
            int hr = Slots->StartRemoteUninstall(Native(), progress);
            NativeInterop.ReleaseProgressHandler(progress);
            return hr;
        }
    }
}
