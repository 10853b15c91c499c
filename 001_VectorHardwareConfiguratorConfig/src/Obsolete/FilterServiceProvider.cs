using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Obsolete
{
    /// <summary>
    /// Use FilterServiceProvider for registration of the IFilterService(s) in the constructor of the implementing updater/temporary class
    /// Use FilterServiceProvider for injection of the IFilterService in ways other than the very convenient method 
    /// of constructor injection which is supported by ViewModel base class and a few others. Otherwise go with the constructor injection
    /// </summary>
    public class FilterServiceProvider : Singleton<FilterServiceProvider>
    {
        #region Properties

        /// <summary>
        /// Null until something registers a service. Each assignment replaces the previous one for
        /// all users.
        /// </summary>
        public IFilterService FilterService { get; set; }

        #endregion
    }
}
