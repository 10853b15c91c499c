/*
 * Keeps the port dictionary's lists and counters up to date for the UI by listening to two
 * services. The port dictionary service supplies physical port entries, clear notifications and
 * the maximum numbers of physical and virtual ports. The layout service reports ports added to or
 * removed from the layout, after which the matching used count is re-read from it. The
 * MaxPhysicalPortReached and MaxVirtualPortReached flags compare used counts with limits and are
 * re-announced whenever either side changes. The virtual list starts with one view model for a
 * new, empty virtual port.
 */
using System.Collections.ObjectModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel;
using GalaSoft.MvvmLight;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using System;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Factory;

namespace Vector.HardwareConfigurator.ConfigurationInterface.ViewModel
{
    public class PortDictionaryViewModel : ViewModelBase
    {
        private readonly VirtualPortViewModelFactory mVirtualPortViewModelFactory;
        private readonly PhysicalPortViewModelFactory mPhysicalPortViewModelFactory;
        private readonly IHardwareService mHardwareService;
        private readonly ILayoutService mLayoutService;
        private readonly IPortDictionaryService mPortDictionaryService;


        public ObservableCollection<PhysicalPortViewModel> PhysicalPortViewModels
        {
            get { return mPhysicalPortViewModels; }
            set
            {

                Set(ref mPhysicalPortViewModels, value);
            }
        }
        public ObservableCollection<VirtualPortViewModel> VirtualPortViewModels
        {
            get { return mVirtualPortViewModels; }
            set
            {

                Set(ref mVirtualPortViewModels, value);
            }
        }
        /// <summary>
        /// MaxPhysicalPortReached is computed from this value, so the setter announces it as well.
        /// </summary>
        public int UsedPhysicalPorts
        {
            get { return mUsedPhysicalPorts; }
            set
            {
                Set(ref mUsedPhysicalPorts, value);
                RaisePropertyChanged("MaxPhysicalPortReached");

            }
        }
        /// <summary>
        /// MaxVirtualPortReached is computed from this value, so the setter announces it as well.
        /// </summary>
        public int UsedVirtualPorts
        {
            get { return mUsedVirtualPorts; }
            set
            {
                Set(ref mUsedVirtualPorts, value);
                RaisePropertyChanged("MaxVirtualPortReached");

            }
        }
        /// <summary>
        /// True once the used count reaches the limit. For example, 4 used with a limit of 4 gives
        /// true. Before MaxAvailablePortsChanged first fires, both values are 0, so this already
        /// reads true.
        /// </summary>
        public bool MaxVirtualPortReached
        {
            get { return UsedVirtualPorts >= MaxAvailableVirtualPort; }

        }
        /// <summary>
        /// Same rule for physical ports: 3 used against a limit of 4 gives false, and 0 against an
        /// unset limit of 0 gives true.
        /// </summary>
        public bool MaxPhysicalPortReached
        {
            get { return UsedPhysicalPorts >= MaxAvailablePhysicalPort; }

        }

        public int MaxAvailablePhysicalPort
        {
            get { return mMaxAvailablePhysicalPort; }
            set
            {
                Set(ref mMaxAvailablePhysicalPort, value);
                RaisePropertyChanged("MaxPhysicalPortReached");

            }
        }
        public int MaxAvailableVirtualPort
        {
            get { return mMaxAvailableVirtualPort; }
            set
            {
                Set(ref mMaxAvailableVirtualPort, value);
                RaisePropertyChanged("MaxVirtualPortReached");

            }
        }
        private ObservableCollection<PhysicalPortViewModel> mPhysicalPortViewModels = new ObservableCollection<PhysicalPortViewModel>();
        private ObservableCollection<VirtualPortViewModel> mVirtualPortViewModels = new ObservableCollection<VirtualPortViewModel>();
        private int mUsedPhysicalPorts;
        private int mUsedVirtualPorts;
        private int mMaxAvailablePhysicalPort;
        private int mMaxAvailableVirtualPort;
        /// <summary>
        /// All service events are wired here, so the lists and counts follow the services from
        /// construction on.
        /// </summary>
        public PortDictionaryViewModel(IHardwareService hardwareService, ILayoutService layoutService, VirtualPortViewModelFactory virtualPortViewModelFactory, PhysicalPortViewModelFactory physicalPortViewModelFactory, IPortDictionaryService portDictionaryService)
        {
            mHardwareService = hardwareService;
            mLayoutService = layoutService;
            mVirtualPortViewModelFactory = virtualPortViewModelFactory;
            mPhysicalPortViewModelFactory = physicalPortViewModelFactory;
            mPortDictionaryService = portDictionaryService;

            mPortDictionaryService.MaxAvailablePortsChanged += MaxAvailablePortsChanged;
            mPortDictionaryService.PortAdded += DictionaryPortAdded;
            mPortDictionaryService.Cleared += DictionaryCleared;

            mLayoutService.PortRemoved += OnPortRemoved;
            mLayoutService.PortAdded += OnPortAdded;

          
            //create empty virtual port viewmodel to create a clean port tab
            VirtualPortViewModels.Add(mVirtualPortViewModelFactory.CreateVirtualPortViewModel(new VirtualPort(), true));

        }
     
        /// <summary>
        /// Copies both limits from the service. Each setter then re-announces its Reached flag.
        /// </summary>
        private void MaxAvailablePortsChanged(object sender, System.EventArgs e)
        {
            MaxAvailablePhysicalPort = mPortDictionaryService.MaxAvailablePhysicalPort;
            MaxAvailableVirtualPort = mPortDictionaryService.MaxAvailableVirtualPort;
        }

        /// <summary>
        /// Clears only the physical list. The virtual list and both used counts are left as they
        /// were.
        /// </summary>
        private void DictionaryCleared(object sender, System.EventArgs e)
        {
            PhysicalPortViewModels.Clear();
        }

        //handler will be called if a port is added to dictionary;
        //create viewmodel for ui and add viewmodel to fitting lists
        private void DictionaryPortAdded(object sender, PhysicalPort port)
        {       
            // Appends, so the list follows the order in which PortAdded events arrive.
            PhysicalPortViewModels.Add(mPhysicalPortViewModelFactory.CreatePhysicalPortViewModel(port, true));         
        }

        /// <summary>
        /// Removal and addition share one path, because both recount from the layout service.
        /// </summary>
        private void OnPortRemoved(object sender, Item.Model.Port e)
        {
            UpdatePortCounts(e);
        }

        private void OnPortAdded(object sender, Item.Model.Port e)
        {
            UpdatePortCounts(e);
        }

        
        /// <summary>
        /// Re-reads the total from the layout service instead of adding or subtracting one, so the
        /// count matches the layout after any change. Only the count for the port's kind is
        /// refreshed, and any port that is not a PhysicalPort updates the virtual count.
        /// </summary>
        private void UpdatePortCounts(Item.Model.Port port)
        {
            //store counts for ui
            if (port is PhysicalPort)
            {
                UsedPhysicalPorts = mLayoutService.PhysicalPortsCount();
                return;
            }
            UsedVirtualPorts = mLayoutService.VirtualPortsCount();

        }

    }
}
