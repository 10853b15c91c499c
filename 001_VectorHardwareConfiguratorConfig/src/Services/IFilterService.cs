using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    /// <summary>
    /// Interface for a class which can add a new filter to an object.
    /// </summary>
    public interface IFilterService
    {
        /// <summary>
        /// Checks if a new property can be added to a <see cref="Filter" />.
        /// </summary>
        /// <param name="filter">The filter object.</param>
        /// <param name="property">The filter property that should be added.</param>
        /// <returns>True if the property can be added, false if not.</returns>
        bool CanAddProperty(Filter filter, BasicFilterProperty property);
    }
}
