using ActiproSoftware.Windows.Controls.Grids;
using Vector.HardwareConfigurator.ConfigurationInterface.ViewModel;
using System.Windows;
using System;
using System.Collections.ObjectModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    /// <summary>
    /// Interface for a class which manages the <see cref="UIElement" />'s, which are selected in the layout area.
    /// </summary>
    public interface ISelectionService
    {
        /// <summary>
        /// Gets the current selection.
        /// </summary>
        ObservableCollection<ISelectableModel> Selection { get; set; }

        /// <summary>
        /// Selects the specified model, this undos the current selection.
        /// </summary>
        /// <param name="model">The model.</param>
        void Select(ISelectableModel model);

        /// <summary>
        /// Unselects the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        void Unselect(ISelectableModel model);

        /// <summary>
        /// Handles the event if the tabs in the <see cref="AreaViewModel"/> is changed.
        /// </summary>
        /// <param name="tab">The tab item.</param>
        void OnTabChange(TabType tab);

        /// <summary>
        /// Registers new GuiElement.
        /// </summary>
        void RegisterUIElement(UIElement uIElement, ISelectableModel model, Func<TabType, bool> visibleInTab);

        /// <summary>
        /// Unregisters the specified UIElement.
        /// </summary>
        /// <param name="uIElement">The UI element.</param>
        void UnregisterUIElement(UIElement uIElement);

        /// <summary>
        /// Resets this instance and sets the tab to the default.
        /// </summary>
        void Reset();

    }
}
