/*
 * View model for a virtual port that can be dragged with the mouse. A port that sits in the port
 * dictionary is dragged as a fresh copy; any other port is dragged as itself.
 */
using System.Windows;
using System.Windows.Input;

using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Manager;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Event;

using GalaSoft.MvvmLight.CommandWpf;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel
{
    public class VirtualPortViewModel : PortViewModel
    {
        private RelayCommand<MouseEventArgs> mOnMouseMoveCommand;

        public VirtualPortViewModel(VirtualPort vp, bool isInDictionary, ISelectionService selectionService, ILayoutService layoutService, IDragAndDropService dragAndDropService) :
            base(isInDictionary, vp, selectionService, layoutService, dragAndDropService)
        {
            // Both constructors mark the port as not physical and store the VirtualPort in Port,
            // which the VirtualPort property reads back through a cast.
            IsPhysical = false;
            Port = vp;
        }
        public VirtualPortViewModel(VirtualPort vp) :
            base(vp)
        {
            IsPhysical = false;
            Port = vp;
        }

        public VirtualPort VirtualPort => Port as VirtualPort;

        public RelayCommand<MouseEventArgs> OnMouseMoveCommand
        {
            get
            {
                if (mOnMouseMoveCommand == null)
                {
                    // Created on first access and reused after that; it can execute only while
                    // this view model is selected.
                    mOnMouseMoveCommand = new RelayCommand<MouseEventArgs>(
                        e =>
                        {
                            // Mouse moves without the left button pressed do nothing.
                            if (e.LeftButton == MouseButtonState.Pressed)
                            {
                                // DoDragDrop blocks until the drop ends, so the service reports
                                // this port as dragged for the whole drag and is cleared
                                // afterwards.
                                mDragAndDropService.DraggedModel = VirtualPort;

                                if (IsInDictionary)
                                {
                                    // From the dictionary, a new VirtualPort built from this one
                                    // is dragged with Copy, which leaves the dictionary entry in
                                    // place; any other port is moved itself.
                                    DragDrop.DoDragDrop((DependencyObject)e.Source, new VirtualPort(VirtualPort), DragDropEffects.Copy);
                                }
                                else
                                {
                                    DragDrop.DoDragDrop((DependencyObject)e.Source, VirtualPort, DragDropEffects.Move);
                                }

                                mDragAndDropService.DraggedModel = null;
                            }
                        },
                        e => IsSelected);
                }

                return mOnMouseMoveCommand;
            }
        }
        public RelayCommand IdentifyCommand => null;
    }
}
