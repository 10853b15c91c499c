using System.Collections.Generic;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Common
{
    /// <summary>
    /// Interface for selectable models
    /// </summary>
    public interface ISelectableModel
    {
        /// <summary>
        /// Returns all filterable properties
        /// </summary>
        /// <returns>List of all filterable properties</returns>
        List<string> GetFilterProperty();

        /// <summary>
        /// Get the child model
        /// </summary>
        ISelectableModel GetChild();

        /// <summary>
        /// Get the last child
        /// </summary>
        ISelectableModel GetLastChild();

        /// <summary>
        /// Get the parent model
        /// </summary>
        ISelectableModel GetParent();

        /// <summary>
        /// Get the next brother element
        /// </summary>
        ISelectableModel GetBrother();

        /// <summary>
        /// Get the next sister element
        /// </summary>
        ISelectableModel GetSister();

        /// <summary>
        /// Gets the next.
        /// </summary>
        ISelectableModel GetNext();

        /// <summary>
        /// Gets the previous.
        /// </summary>
        ISelectableModel GetPrevious();

        /// <summary>
        /// Has a next element
        /// </summary>
        /// <returns>true if next element is available</returns>
        bool HasNext();

        /// <summary>
        /// Has a child
        /// </summary>
        /// <returns>true if child is available</returns>
        bool HasChild();

        /// <summary>
        /// Has a parent element
        /// </summary>
        /// <returns>true if parent is available</returns>
        bool HasParent();

        /// <summary>
        /// Has a brother element
        /// </summary>
        /// <returns>true if brother is available</returns>
        bool HasBrother();

        /// <summary>
        /// Has a previous element
        /// </summary>
        /// <returns>true if previous element is available</returns>
        bool HasPrevious();

        /// <summary>
        /// Has a sister element
        /// </summary>
        /// <returns>true if sister is available</returns>
        bool HasSister();
    }
}
