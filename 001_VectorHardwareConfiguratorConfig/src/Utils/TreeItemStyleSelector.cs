using System;
using System.Windows;
using System.Windows.Controls;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    /// <summary>
    /// Manage the three of node.
    /// This class manages the node which represent a composition and which have children and this class manages the node which has no childrens.
    /// </summary>
    public class TreeItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Gets or sets the Node which is a composite type.
        /// </summary>
        /// <value>
        /// The node of type node.
        /// </value>
        public Style HasExpandedItemStyle { get; set; }

        /// <summary>
        /// Gets or sets the Node which is not a composite type.
        /// </summary>
        /// <value>
        /// The node has no expanded node.
        /// </value>
        public Style NoExpandedItemStyle { get; set; }

        /// <summary>
        /// Manage the kind of <see cref="Node{T}"/> of the networkBrowser.
        /// </summary>
        /// <param name="item">Item in the brower.</param>
        /// <param name="container">Container of the item.</param>
        /// <returns>Style Item.</returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // A null item throws here, because GetType is called on it directly.
            Type typeOfNode = item.GetType();

            // An item counts as composite when its runtime type has a public property named
            // "IsExpanded", whatever that property's type or value. Renaming that property changes
            // which style is chosen.
            bool bIsCompositeNode = typeOfNode.GetProperty("IsExpanded") != null;

            if (!bIsCompositeNode)
            {
                return this.NoExpandedItemStyle;
            }

            return this.HasExpandedItemStyle;
        }
    }
}
