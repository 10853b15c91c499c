// The other halves of 002's native lists and their enumerators: each enumerator keeps a NativeCursor over the list,
// and Current reads the item under it (GetItem) into a new wrapper.
using System.Collections;
using System.Collections.Generic;

namespace Vector.VTP.Control
{
    public partial class FileItemCollection
    {
        /// <summary>
        /// Hands the list to NativeInterop.ReleaseObject and clears mList. The cursors that
        /// enumerators build over this list are freed by those enumerators, not here.
        /// </summary>
        private unsafe void ReleaseNative()
        {
            NativeInterop.ReleaseObject(mList);
            mList = null;
        }
    }

    public partial class PathItemCollection
    {
        private unsafe void ReleaseNative()
        {
            NativeInterop.ReleaseObject(mList);
            mList = null;
        }
    }

    public partial class RegistryValueCollection
    {
        private unsafe void ReleaseNative()
        {
            NativeInterop.ReleaseObject(mList);
            mList = null;
        }
    }

    public partial class ProcessInformationCollection
    {
        private unsafe void ReleaseNative()
        {
            NativeInterop.ReleaseObject(mList);
            mList = null;
        }
    }

    public partial class FileItemEnumerator
    {
        /// <summary>
        /// Builds a cursor over the native list. The type argument is one of the
        /// NativeCursor-shaped structs, so Count, Index and List sit at the same offsets for every
        /// list family.
        /// </summary>
        public unsafe FileItemEnumerator(VtpControl.IFileList* list)
        {
            mEnumerator = NativeInterop.NewCursor<NativeFileItemEnumerator>(list);
        }

        /// <summary>
        /// Each read makes a new VFileItem whose own native record GetItem fills from the item
        /// under the cursor, so two reads of Current give two separate objects.
        /// </summary>
        private unsafe VFileItem ReadCurrent()
        {
            VFileItem item = new VFileItem();
            NativeInterop.GetItem(mEnumerator, item.Native());
            return item;
        }

        private unsafe void ReleaseNative()
        {
            // Frees only the cursor; the list it points into stays with the collection, whose
            // ReleaseNative releases it.
            NativeInterop.FreeNative(mEnumerator, 0u);
            mEnumerator = null;
        }
    }

    public partial class PathItemEnumerator
    {
        public unsafe PathItemEnumerator(VtpControl.IPathList* list)
        {
            mEnumerator = NativeInterop.NewCursor<NativePathItemEnumerator>(list);
        }

        private unsafe VPathItem ReadCurrent()
        {
            VPathItem item = new VPathItem();
            NativeInterop.GetItem(mEnumerator, item.Native());
            return item;
        }

        private unsafe void ReleaseNative()
        {
            NativeInterop.FreeNative(mEnumerator, 0u);
            mEnumerator = null;
        }
    }

    public partial class RegistryValueEnumerator
    {
        public unsafe RegistryValueEnumerator(VtpControl.IRegistryValueList* list)
        {
            mEnumerator = NativeInterop.NewCursor<NativeRegistryValueEnumerator>(list);
        }

        private unsafe VRegistryValue ReadCurrent()
        {
            VRegistryValue item = new VRegistryValue();
            NativeInterop.GetItem(mEnumerator, item.Native());
            return item;
        }

        private unsafe void ReleaseNative()
        {
            NativeInterop.FreeNative(mEnumerator, 0u);
            mEnumerator = null;
        }
    }

    public partial class ProcessInformationEnumeratorBase
    {
        public unsafe ProcessInformationEnumeratorBase(VtpControl.IProcessInformationList* list)
        {
            mEnumerator = NativeInterop.NewCursor<ProcessEnumeratorHandle>(list);
        }

        private unsafe VAppProcessInformation ReadCurrent()
        {
            VAppProcessInformation item = new VAppProcessInformation();
            NativeInterop.GetItem(mEnumerator, item.Native());
            return item;
        }

        private unsafe void ReleaseEnumerator()
        {
            NativeInterop.FreeNative(mEnumerator, 0u);
            mEnumerator = null;
        }
    }

    public partial class AppExecutableInfoEnumeratorBase
    {
        public unsafe AppExecutableInfoEnumeratorBase(VtpControl.IVAppExecutableInformationList* list)
        {
            mEnumerator = NativeInterop.NewCursor<AppExecutableNativeEnumerator>(list);
        }

        /// <summary>
        /// This enumerator reads through a public virtual Current property instead of a private
        /// ReadCurrent helper; the record copy works the same way.
        /// </summary>
        public virtual unsafe VAppExecutableInformation Current
        {
            get
            {
                VAppExecutableInformation item = new VAppExecutableInformation();
                NativeInterop.GetItem(mEnumerator, item.Native());
                return item;
            }
        }

        private unsafe void Cleanup()
        {
            NativeInterop.FreeNative(mEnumerator, 0u);
            mEnumerator = null;
        }
    }

    public partial class AppExecutableInfoListBase
    {
        private unsafe void Cleanup()
        {
            NativeInterop.ReleaseObject(mList);
            mList = null;
        }
    }

    public partial class NetworkAdapterCursor
    {
        public unsafe NetworkAdapterCursor(VtpControl.INetworkAdapterList* list)
        {
            mEnumerator = NativeInterop.NewCursor<NetworkAdapterNativeEnumerator>(list);
        }

        /// <summary>
        /// This list holds object pointers rather than records. GetItem writes an INetworkAdapter*
        /// into the local, which stays null if nothing is written, and a null pointer yields a null
        /// result instead of a wrapper.
        /// </summary>
        public virtual unsafe INetworkAdapter Current
        {
            get
            {
                VtpControl.INetworkAdapter* adapter = null;
                NativeInterop.GetItem(mEnumerator, &adapter);
                // Each non-null read gets its own wrapper, and each wrapper calls Release once in
                // its finalizeObject.
                return adapter != null ? new INetworkAdapter(adapter) : null;
            }
        }

        private unsafe void Cleanup()
        {
            NativeInterop.FreeNative(mEnumerator, 0u);
            mEnumerator = null;
        }
    }

    public partial class VtpNetworkAdapterList
    {
        /// <summary>An empty list whose slot a Start… call fills before it reports 100%.</summary>
        public unsafe VtpNetworkAdapterList()
        {
            // The slot block is allocated at sizeof(NativeNetworkAdapterList) and passed to
            // InitAdapterList; mNative holds whatever pointer that call returns.
            mNative = NativeInterop.InitAdapterList((NativeNetworkAdapterList*)NativeInterop.AllocNative((uint)sizeof(NativeNetworkAdapterList)));
        }

        /// <summary>
        /// The null check makes a second call do nothing. The list inside the slot is released
        /// before the slot is freed, because mNativeList is read out of that block and in the other
        /// order it would be read from freed memory.
        /// </summary>
        private unsafe void finalizeObject()
        {
            if (mNative != null)
            {
                NativeInterop.ReleaseObject(mNative->mNativeList);
                NativeInterop.FreeNative(mNative, 0u);
                mNative = null;
            }
        }
    }

    /// <summary>Enumerates an IVtpApplicationList.</summary>
    public class AppEnumeratorBase : IEnumerator<IVtpApplication>
    {
        /// <summary>
        /// Points at a NativeCursor: Count at byte 0, Index at byte 4, then the list pointer.
        /// </summary>
        protected unsafe NativeCursor* mEnumerator;

        public unsafe AppEnumeratorBase(VtpControl.IVtpApplicationList* list)
        {
            // Uses NativeCursor itself as the cursor type rather than a named wrapper struct; the
            // layout is the same.
            mEnumerator = NativeInterop.NewCursor<NativeCursor>(list);
        }

        public virtual unsafe IVtpApplication Current
        {
            get
            {
                // Same pointer pattern as NetworkAdapterCursor.Current: a null application pointer
                // gives a null result, otherwise each read gets a new IVtpApplication wrapper.
                VtpControl.IVtpApplication* application = null;
                NativeInterop.GetItem(mEnumerator, &application);
                return application != null ? new IVtpApplication(application) : null;
            }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public virtual unsafe bool MoveNext()
        {
            return NativeInterop.MoveNext(mEnumerator);
        }

        public virtual unsafe void Reset()
        {
            // Only Index is rewritten. Count and the list pointer stay, so the same list can be
            // walked again after Reset.
            mEnumerator->Index = -1;
        }

        public unsafe void Dispose()
        {
            // Frees the cursor only; the IVtpApplicationList belongs to AppListBase, which
            // releases it in its own Dispose.
            NativeInterop.FreeNative(mEnumerator, 0u);
            mEnumerator = null;
        }
    }

    /// <summary>The installed applications of a device.</summary>
    public class AppListBase : IEnumerable<IVtpApplication>, System.IDisposable
    {
        /// <summary>
        /// Owned by this wrapper from construction until Dispose; enumerators get the same pointer
        /// and do not release it.
        /// </summary>
        private unsafe VtpControl.IVtpApplicationList* mList;

        public unsafe AppListBase(VtpControl.IVtpApplicationList* list)
        {
            mList = list;
        }

        public virtual unsafe IEnumerator<IVtpApplication> GetEnumerator()
        {
            // Each call returns a new enumerator built on the same list pointer.
            return new VtpApplicationEnumerator(mList);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public unsafe void Dispose()
        {
            NativeInterop.ReleaseObject(mList);
            mList = null;
        }
    }

    /// <summary>Enumerates an IAppChannelAssignmentList.</summary>
    public class AppChannelEnumeratorBase : IEnumerator<VAppChannelAssignment>
    {
        protected unsafe NativeCursor* mEnumerator;

        public unsafe AppChannelEnumeratorBase(VtpControl.IAppChannelAssignmentList* list)
        {
            mEnumerator = NativeInterop.NewCursor<NativeCursor>(list);
        }

        public virtual unsafe VAppChannelAssignment Current
        {
            get
            {
                // This list yields records, not object pointers. GetItem copies into the new
                // wrapper's block, so unlike AppEnumeratorBase.Current there is no null case.
                VAppChannelAssignment item = new VAppChannelAssignment();
                NativeInterop.GetItem(mEnumerator, item.Native());
                return item;
            }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public virtual unsafe bool MoveNext()
        {
            return NativeInterop.MoveNext(mEnumerator);
        }

        public virtual unsafe void Reset()
        {
            // Rewinds the way AppEnumeratorBase.Reset does, by writing -1 into Index at byte 4.
            mEnumerator->Index = -1;
        }

        public unsafe void Dispose()
        {
            NativeInterop.FreeNative(mEnumerator, 0u);
            mEnumerator = null;
        }
    }

    /// <summary>Application channel assignments.</summary>
    public class AppChannelListBase : IEnumerable<VAppChannelAssignment>, System.IDisposable
    {
        private unsafe VtpControl.IAppChannelAssignmentList* mList;

        public unsafe AppChannelListBase(VtpControl.IAppChannelAssignmentList* list)
        {
            mList = list;
        }

        public virtual unsafe IEnumerator<VAppChannelAssignment> GetEnumerator()
        {
            // As in AppListBase, each call gives a new enumerator over the same list.
            return new VtpAppChannelAssignmentEnumerator(mList);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public unsafe void Dispose()
        {
            NativeInterop.ReleaseObject(mList);
            mList = null;
        }
    }
}
