using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;
using Vector.VTP;
using Vector.VTP.Control;

namespace Vector.VTP
{
    /// <summary>
    /// Control API class containing all methods for updating/setting/reading control classes.
    /// </summary>
    /// <include file='..\Utilities\XMLComments\managed.xml' path='docs/doc' />
    public partial class ControlAPI
    {
        /// <summary>
        /// Retrieves a VFileLoggerConfig object with the currently set configurations.
        /// </summary>
        /// <param name="config"> [Outargument(optional)] VFileLoggerConfig to be populated with configuration of file logger.</param>
        /// <returns>VtpResult representing the result of this query.</returns>
        /// <include file='..\Utilities\XMLComments\managed.xml' path='docs/doc' />
        public static VtpResult GetFileLoggerConfigurationClient(out VFileLoggerConfig config)
        {
            // The out parameter always gets a new object before the native call. The caller
            // therefore receives an object even when the returned result reports a failure.
            config = new VFileLoggerConfig();
            unsafe {
                // The cast picks ChannelLogBase's Native() accessor, and the native call fills
                // that object in place. Nothing is returned through a separate value.
                // The native status is wrapped and returned without being checked here, so callers
                // must inspect the VtpResult.
                return new VtpResult(NativeInterop.GetFileLoggerConfigurationClient(((ChannelLogBase) config).Native()));
            }
        }
        /// <summary>
        /// Sets the current file logger configurations with a VFileLoggerConfig object.
        /// </summary>
        /// <param name="config">Configuration object to be used to configure file logger.</param>
        /// <returns>VtpResult representing the result of this query.</returns>
        /// <include file='..\Utilities\XMLComments\managed.xml' path='docs/doc' />
        public static VtpResult SetFileLoggerConfigurationClient(VFileLoggerConfig config)
        {
            unsafe {
                // A null config makes the Native() call throw before native code is reached,
                // because the cast keeps the null.
                return new VtpResult(NativeInterop.SetFileLoggerConfigurationClient(((ChannelLogBase) config).Native()));
            }
        }
        /// <summary>
        /// Retrieves a <see cref="VDebuggerLoggerConfig"/> object with the currently set configurations.
        /// </summary>
        /// <param name="config"> [Outargument(optional)] <see cref="VDebuggerLoggerConfig"/> to be populated with
        /// configuration of debugger logger.</param>
        /// <returns>VtpResult representing the result of this query.</returns>
        /// <include file='..\Utilities\XMLComments\managed.xml' path='docs/doc' />
        public static VtpResult GetDebuggerLoggerConfigurationClient(out VDebuggerLoggerConfig config)
        {
            config = new VDebuggerLoggerConfig();
            unsafe {
                // The cast picks DeviceLogBase's Native() accessor, and the native call fills that
                // object in place.
                return new VtpResult(NativeInterop.GetDebuggerLoggerConfigurationClient(((DeviceLogBase) config).Native()));
            }
        }
        /// <summary>
        /// Sets the current debugger logger configurations with a <see cref="VDebuggerLoggerConfig"/> object.
        /// </summary>
        /// <param name="config">Configuration object to be used to configure debugger logger.</param>
        /// <returns>VtpResult representing the result of this query.</returns>
        /// <include file='..\Utilities\XMLComments\managed.xml' path='docs/doc' />
        public static VtpResult SetDebuggerLoggerConfigurationClient(VDebuggerLoggerConfig config)
        {
            unsafe {
                // A null config makes the Native() call throw before native code is reached.
                return new VtpResult(NativeInterop.SetDebuggerLoggerConfigurationClient(((DeviceLogBase) config).Native()));
            }
        }
    }
}
namespace Vector.VTP.Control {
    /// <summary>
    /// Class that holds the results of a finished Discovery phase.
    /// </summary>
    /// <include file='..\Utilities\XMLComments\managed.xml' path='docs/doc' />
    public partial class IDiscoveryResult : IObject
    {
        private unsafe VtpControl.IDiscoveryResult* mResult;

        public unsafe static IDiscoveryResult Create(VtpControl.IDiscoveryResult* result)
        {
            // A null native pointer maps to a null reference rather than to a wrapper around
            // nothing.
            return result != null ? new IDiscoveryResult(result) : null;
        }
        /// <summary>
        /// Retrieves the underlying native <see cref=
        ///     "VtpControl::IDiscoveryResult"/>
        /// object of this managed object. Do not use.
        /// </summary>
        /// <returns>Pointer to the underlying <see cref=
        ///     "VtpControl::IDiscoveryResult"/>
        /// Do not use.</returns>
        /// <include file='..\Utilities\XMLComments\managedInternal.xml'
        ///     path='docs/doc' />
        public unsafe VtpControl.IDiscoveryResult* Native()
        {
            // This is the same pointer the wrapper holds, so it refers to the native object itself
            // and not to a copy.
            return mResult;
        }
    }
}
