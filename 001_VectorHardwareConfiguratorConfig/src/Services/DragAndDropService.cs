/*
 * Holds the model currently being dragged and raises DraggedModelChanged with the new value on
 * every assignment, even when the value is null or unchanged.
 */
using System;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    public class DragAndDropService : IDragAndDropService
    {
        public DragAndDropService() { }
        private ISelectableModel mDraggedModel;

        public ISelectableModel DraggedModel
        {
            get { return mDraggedModel; }
            set
            {
                mDraggedModel = value;
                DraggedModelChanged?.Invoke(this, value);
            }
        }

        public event EventHandler<ISelectableModel> DraggedModelChanged;
    }
}
