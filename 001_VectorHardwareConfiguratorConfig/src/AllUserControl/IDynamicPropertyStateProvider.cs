namespace Vector.HardwareConfigurator.ConfigurationInterface.AllUserControl
{
    /// <summary>
    /// Interface with two methods to get the states (enabled/disabled and visible/collapsed) of dynamical properties.
    /// </summary>
    [System.Obsolete]
    public interface IDynamicPropertyStateProvider
    {
        /// <summary>
        /// Computes the visibility of a dynamic property.
        /// </summary>
        /// <param name="propertyName">The name of the dynamic property.</param>
        /// <returns><see langword="true"/> if the property is visible.</returns>
        bool GetPropertyVisibility(string propertyName);

        /// <summary>
        /// Computes if a property should be enabled (available for editing) or disabled (not available for modifying).
        /// </summary>
        /// <param name="propertyName">The name of a dynamic property.</param>
        /// <returns><see langword="true"/> if the property is available for editing.</returns>
        bool GetPropertyIsEnabled(string propertyName);
    }
}
