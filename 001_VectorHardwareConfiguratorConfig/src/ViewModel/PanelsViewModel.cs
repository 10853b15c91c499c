/*
 * Gathers the layout, segment dictionary, uplink list, port dictionary and property window view
 * models into one object for the panels, and tracks which tab is shown. Setting the displayed tab
 * passes the new tab to the selection service. AutoSelectProperty raises EventAutoSelectProperty,
 * carrying a selectable model and a string to whoever listens.
 */
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using System;
using GalaSoft.MvvmLight;
using Vector.HardwareConfigurator.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.Plugins;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using System.Windows.Threading;
using Vector.HardwareConfigurator.ConfigurationCommon;

namespace Vector.HardwareConfigurator.ConfigurationInterface.ViewModel
{
    public class PanelsViewModel : ViewModelBase
    {

        public LayoutViewModel LayoutVm
        {
            get
            {
                return mLayoutVm;
            }
            set
            {
                Set(ref mLayoutVm, value);
            }
        }
        public SegmentDictionaryViewModel SegmentDictVm
        {
            get
            {
                return mSegmentDictVm;
            }
            set
            {
                Set(ref mSegmentDictVm, value);
            }
        }
        public UplinkListViewModel UplinkListVm
        {
            get
            {
                return mUplinkListVm;
            }
            set
            {
                Set(ref mUplinkListVm, value);
            }
        }
        public PortDictionaryViewModel PortDictVm
        {
            get
            {
                return mPortDictVm;
            }
            set
            {
                Set(ref mPortDictVm, value);
            }
        }
        /// <summary>
        /// The explicit RaisePropertyChanged and the OnTabChange call run on every assignment.
        /// Listeners and the selection service are therefore notified even when the same tab is set
        /// again, a case in which Set itself raises nothing.
        /// </summary>
        public TabType DisplayedTab
        {
            get
            {
                return mDisplayedTab;
            }
            set
            {
                Set(ref mDisplayedTab, value);
                RaisePropertyChanged("DisplayedTab");
                // Needs the constructor that takes a selection service. After the parameterless
                // constructor, mSelectionService is null and this call throws.
                mSelectionService.OnTabChange(value);
            }
        }
        public PropertyWindowViewModel PropertyViewVm
        {
            get
            {
                return mPropertyViewVm;
            }
            set
            {
                Set(ref mPropertyViewVm, value);
            }
        }

        /// <summary>
        /// Always false; nothing in this class changes it.
        /// </summary>
        public bool IsDebug
        {
            get
            {
                return false;
            }
           
        }



        private LayoutViewModel mLayoutVm;
        private SegmentDictionaryViewModel mSegmentDictVm;
        private UplinkListViewModel mUplinkListVm;
        private PortDictionaryViewModel mPortDictVm;
        private TabType mDisplayedTab;
        private PropertyWindowViewModel mPropertyViewVm;
        private ISelectionService mSelectionService;
        /// <summary>
        /// The tuple pairs the model to select with a string naming the property. Raised only
        /// through AutoSelectProperty.
        /// </summary>
        public event EventHandler<Tuple<ISelectableModel, string>> EventAutoSelectProperty;

        /// <summary>
        /// Each view model is assigned through its property setter, so a PropertyChanged
        /// notification fires for each one during construction.
        /// </summary>
        public PanelsViewModel(ISelectionService selectionService, LayoutViewModel layoutVm, SegmentDictionaryViewModel segmentDictVm, UplinkListViewModel uplinkVm, PortDictionaryViewModel portDictVm, PropertyWindowViewModel propertyViewVm)
        {

            mSelectionService = selectionService;

            PortDictVm = portDictVm;
            LayoutVm = layoutVm;
            SegmentDictVm = segmentDictVm;
            UplinkListVm = uplinkVm;
            PropertyViewVm = propertyViewVm;

        }
        /// <summary>
        /// only for UnitTests
        /// </summary>
        public PanelsViewModel()
        {

        }

        /// <summary>
        /// The null-conditional invoke makes this a no-op when nothing is subscribed.
        /// </summary>
        internal void AutoSelectProperty(Tuple<ISelectableModel, string> property)
        {
            EventAutoSelectProperty?.Invoke(this, property);
        }
    }
}
