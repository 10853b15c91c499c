using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Common
{
    /// <summary>
    /// Interface for getting a editable name of classes.
    /// </summary>
    internal interface IEditableName
    {
        /// <summary>
        /// Gets the Name of the class.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Use this to check if a Name is editable
        /// </summary>
        bool IsEditable { get; }
    }
}
