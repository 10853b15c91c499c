using System.Windows.Controls;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.Services.Models;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /// <summary>
    /// A facade class of the MenuItem class. 
    /// </summary>
    class MenuItemFacade : MenuItem
    {
        /// <summary>
        /// Getter and setter of the AssignmentNumber.
        /// </summary>
        public uint AssignmentNumber { get; set; }

        /// <summary>
        /// Getter and setter of the BusType.
        /// </summary>
        public VXlBusType BusType { get; set; }

        /// <summary>
        /// Getter and setter of the ParentApplicationName. 
        /// </summary>
        public string ParentApplicationName { get; set; }

        /// <summary>
        /// Getter and setter of the ParentApplicationType.
        /// </summary>
        public ApplicationType ParentApplicationType { get; set; }
    }
}
