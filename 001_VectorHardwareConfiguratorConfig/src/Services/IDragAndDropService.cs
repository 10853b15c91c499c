/*
 * Holds the model being dragged and raises DraggedModelChanged with it, so listeners can react to
 * drags.
 */
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using System;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    public interface IDragAndDropService
    {
        ISelectableModel DraggedModel { get; set; }

        event EventHandler<ISelectableModel> DraggedModelChanged;
    }
}
