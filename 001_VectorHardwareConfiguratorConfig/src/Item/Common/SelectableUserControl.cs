using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Func = System.Func<Vector.HardwareConfigurator.ConfigurationInterface.Item.Common.TabType, bool>;
using System.Windows.Data;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Common
{
    /// <summary>
    /// Control responsible for managing the selection
    /// of <see cref="Model.ISelectableModel"/>
    /// from its selectable view model.
    /// </summary>
    public abstract class SelectableUserControl : UserControl
    {
        private Services.ISelectionService mSelectionService;
        private UIElement mRegisteredUIElement;

        /// <summary>
        /// Get the element that will received the focus
        /// when the model will be selected.
        /// It will only be used at Loaded event
        /// (so the model will not be select from
        /// other ways before the loaded event).
        /// </summary>
        protected abstract UIElement GetSelectionFocusElement();

        /// <summary>
        /// Get the tabs where that element must be selectable.
        /// </summary>
        protected abstract Func IsVisibleInTab();

        /// <summary>
        /// By default a selectable control will become the focused element
        /// after being added to the visual tree.
        /// This property can be overrode to change this behavior.
        /// </summary>
        protected virtual bool HasSelectionFocusElement()
        {
            return true;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SelectableUserControl()
        {
            Loaded += SelectableUserControl_Loaded;
            Unloaded += SelectableUserControl_Unloaded;
        }

        /// <summary>
        /// Callback when the control is loaded 
        /// </summary>
        private void SelectableUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detached so registration happens only on the first load, even if the control is
            // loaded again.
            Loaded -= SelectableUserControl_Loaded;

            if (HasSelectionFocusElement())
            {
                // DataContext must be a SelectableViewModel here; any other type gives a null
                // reference on the next line.
                var viewModel = DataContext as SelectableViewModel;
                mSelectionService = viewModel.SelectionService;

                if (mSelectionService != null)
                {
                    mRegisteredUIElement = GetSelectionFocusElement();
                    // Registration ties the focus element to the model so the selection service
                    // can focus it in the tabs where it is visible.
                    mSelectionService.RegisterUIElement(mRegisteredUIElement, viewModel.Model, IsVisibleInTab());

                    // A model already selected before loading gets keyboard focus now, because the
                    // service could not reach the element earlier.
                    if (viewModel.IsSelected)
                        Keyboard.Focus(mRegisteredUIElement);
                }
            }
        }

        /// <summary>
        /// Callback when the control is unloaded 
        /// </summary>
        private void SelectableUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            //After this callback the DataContext property is not accessible anymore
            //The only way to know from there if the user control has been really unloaded
            //is to try to access the DataContext and test if it is null.
            if (DataContext != BindingOperations.DisconnectedSource)
                return;

            // Unsubscribed only after a real unload, so a temporary unload such as a tab switch
            // keeps the registration.
            Unloaded -= SelectableUserControl_Unloaded;
            if (mRegisteredUIElement != null)
                mSelectionService.UnregisterUIElement(mRegisteredUIElement);
        }
    }
}
