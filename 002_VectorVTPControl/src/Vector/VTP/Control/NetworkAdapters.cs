// The other halves of the network adapter wrappers.
namespace Vector.VTP.Control
{
    public partial class INetworkAdapter
    {
        /// <summary>
        /// The same pointer goes to the base as an IObject*. This works because every interface
        /// here starts with AddRef and Release in its first two slots, so the base's Release
        /// reaches this adapter's Release slot.
        /// </summary>
        public unsafe INetworkAdapter(VtpControl.INetworkAdapter* adapter)
            : base((VtpControl.IObject*)adapter)
        {
            mAdapter = adapter;
        }

        public unsafe VtpControl.INetworkAdapter* Native()
        {
            return mAdapter;
        }

        private unsafe void finalizeObject()
        {
            // Drops the reference this wrapper was built with, then clears the pointer so the
            // wrapper no longer holds the released object.
            Release();
            mAdapter = null;
        }

        public unsafe VtpResult GetDescription(out string description)
        {
            // The GetDescription slot takes a char buffer and a uint*; it is handed with the
            // object to NativeInterop.ReadString, which sets description.
            return NativeInterop.ReadString(mAdapter, mAdapter->lpVtbl->GetDescription, out description);
        }

        public unsafe VtpResult GetInterfaceType(out VNetworkInterfaceType type)
        {
            int value = 0;
            int hr = mAdapter->lpVtbl->GetInterfaceType(mAdapter, &value);
            // The native int is cast without a range check, so a value with no named member still
            // comes through as that number.
            type = (VNetworkInterfaceType)value;
            return hr;
        }

        public unsafe VtpResult GetIpv4Config(out VIpv4Config config)
        {
            // The wrapper is created before the call so config is assigned even when the call
            // fails; the slot writes into its native block.
            config = new VIpv4Config();
            return mAdapter->lpVtbl->GetIpv4Config(mAdapter, config.Native());
        }

        /// <summary>Changes this copy of the adapter; StartSetNetworkAdapterConfiguration writes it to the device.</summary>
        public unsafe VtpResult SetIpv4Config(VIpv4Config config)
        {
            return mAdapter->lpVtbl->SetIpv4Config(mAdapter, config.Native());
        }

        public unsafe VtpResult GetAdvancedNetworkParameters(out IAdvancedNetworkParameters parameters)
        {
            VtpControl.IAdvancedNetworkParameters* native = null;
            int hr = mAdapter->lpVtbl->GetAdvancedNetworkParameters(mAdapter, &native);
            // A null pointer gives null parameters, and hr is returned either way.
            parameters = native != null ? new IAdvancedNetworkParameters(native) : null;
            return hr;
        }

        public unsafe VtpResult GetConnectionState(out VNetworkConnectionState state)
        {
            int value = 0;
            int hr = mAdapter->lpVtbl->GetConnectionState(mAdapter, &value);
            state = (VNetworkConnectionState)value;
            return hr;
        }
    }

    public partial class IAdvancedNetworkParameters
    {
        public unsafe IAdvancedNetworkParameters(VtpControl.IAdvancedNetworkParameters* parameters)
            : base((VtpControl.IObject*)parameters)
        {
            mAdvancedParameters = parameters;
        }

        private unsafe void finalizeObject()
        {
            Release();
            mAdvancedParameters = null;
        }

        public unsafe VtpResult EnableInterruptModeration()
        {
            return mAdvancedParameters->lpVtbl->EnableInterruptModeration(mAdvancedParameters);
        }

        public unsafe VtpResult DisableInterruptModeration()
        {
            return mAdvancedParameters->lpVtbl->DisableInterruptModeration(mAdvancedParameters);
        }

        /// <summary>Asks for an MTU size; size returns the one that was set.</summary>
        public unsafe VtpResult SetMaximumTransmissionUnitSize(ref VMtuSize size)
        {
            // The size travels as an int in both directions: the requested value goes in through
            // the pointer, and whatever the slot leaves there comes back out in size.
            int value = (int)size;
            int hr = mAdvancedParameters->lpVtbl->SetMaximumTransmissionUnitSize(mAdvancedParameters, &value);
            size = (VMtuSize)value;
            return hr;
        }

        public unsafe VtpResult GetMaximumTransmissionUnitSize(out VMtuSize size)
        {
            int value = 0;
            int hr = mAdvancedParameters->lpVtbl->GetMaximumTransmissionUnitSize(mAdvancedParameters, &value);
            size = (VMtuSize)value;
            return hr;
        }

        public unsafe VtpResult GetInterruptModerationState(out VInterruptModerationState state)
        {
            int value = 0;
            int hr = mAdvancedParameters->lpVtbl->GetInterruptModerationState(mAdvancedParameters, &value);
            state = (VInterruptModerationState)value;
            return hr;
        }

        public unsafe VtpResult GetMacAddress(out ulong macAddress)
        {
            // Starts at 0, so macAddress is 0 if the slot writes nothing.
            ulong value = 0;
            int hr = mAdvancedParameters->lpVtbl->GetMacAddress(mAdvancedParameters, &value);
            macAddress = value;
            return hr;
        }
    }
}
