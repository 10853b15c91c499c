/*
 * Factories that capture shared UI services once and pass them into each new view model. They
 * nest: the network factory holds a segment factory, and the segment factory holds the virtual-
 * and physical-port factories. They must therefore be built from the port factories upward. Only
 * physical-port view models receive the XL API and dialog services, and uplink view models receive
 * only the selection service.
 */
using Vector.HardwareConfigurator.ConfigurationCommon;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils.Factory
{
    /// <summary>
    /// Holds the largest service set of these factories, because PhysicalPortViewModel also takes
    /// the XL API and dialog services.
    /// </summary>
    public class PhysicalPortViewModelFactory
    {
        private readonly ISelectionService mSelectionService;
        private readonly ILayoutService mLayoutService;
        private readonly IDragAndDropService mDragAndDropService;
        private readonly IXlApiService mXlApiService;
        private readonly IDialogService mDialogService;

        /// <summary>
        /// References are stored as given, with no null checks, and shared by every view model this
        /// factory creates.
        /// </summary>
        public PhysicalPortViewModelFactory(ISelectionService selectionService, ILayoutService layoutService, IDragAndDropService dragAndDropService, Vector.HardwareConfigurator.ConfigurationCommon.IXlApiService xLApiService, IDialogService dialogService)
        {
            this.mSelectionService = selectionService;
            this.mLayoutService = layoutService;
            this.mDragAndDropService = dragAndDropService;
            this.mXlApiService = xLApiService;
            this.mDialogService = dialogService;
        }

        /// <summary>
        /// isInDictionary is passed through unchanged; each call returns a new view model with no
        /// caching.
        /// </summary>
        public PhysicalPortViewModel CreatePhysicalPortViewModel(PhysicalPort port, bool isInDictionary)
        {
            return new PhysicalPortViewModel(port, isInDictionary, this.mSelectionService, this.mLayoutService, this.mDragAndDropService, this.mXlApiService, this.mDialogService);
        }


    }

    /// <summary>
    /// Same as the physical-port factory without the XL API and dialog services.
    /// </summary>
    public class VirtualPortViewModelFactory
    {
        private ISelectionService mSelectionService;
        private ILayoutService mLayoutService;
        private IDragAndDropService mDragAndDropService;


        public VirtualPortViewModelFactory(ISelectionService selectionService, ILayoutService layoutService, IDragAndDropService dragAndDropService)
        {
            this.mSelectionService = selectionService;
            this.mLayoutService = layoutService;
            this.mDragAndDropService = dragAndDropService;
            
        }

        public VirtualPortViewModel CreateVirtualPortViewModel(VirtualPort port, bool isInDictionary)
        {
            return new VirtualPortViewModel(port, isInDictionary, this.mSelectionService, this.mLayoutService, this.mDragAndDropService);
        }
    }

    public class SegmentViewModelFactory
    {
        private ISelectionService mSelectionService;
        private ILayoutService mLayoutService;
        private IDragAndDropService mDragAndDropService;
        private VirtualPortViewModelFactory mVirtualPortViewModelFactory;
        private PhysicalPortViewModelFactory mPhysicalPortViewModelFactory;
        /// <summary>
        /// The two port factories are handed on, as is, to every SegmentViewModel created here.
        /// </summary>
        public SegmentViewModelFactory(ISelectionService selectionService, ILayoutService layoutService, IDragAndDropService dragAndDropService, VirtualPortViewModelFactory virtualPortViewModelFactory, PhysicalPortViewModelFactory physicalPortViewModelFactory)
        {
            this.mSelectionService = selectionService;
            this.mLayoutService = layoutService;
            this.mDragAndDropService = dragAndDropService;
            this.mVirtualPortViewModelFactory = virtualPortViewModelFactory;
            this.mPhysicalPortViewModelFactory = physicalPortViewModelFactory;

        }

        public SegmentViewModel CreateSegmentViewModel(Segment segment, bool isInDictionary)
        {
            return new SegmentViewModel(segment, isInDictionary, this.mSelectionService, this.mLayoutService, this.mDragAndDropService, this.mVirtualPortViewModelFactory, this.mPhysicalPortViewModelFactory);
        }
    }

    public class NetworkViewModelFactory
    {
        private ISelectionService mSelectionService;
        private SegmentViewModelFactory mSegmentViewModelFactory;
        private ILayoutService mLayoutService;
        private IDragAndDropService mDragAndDropService;

        public NetworkViewModelFactory(ISelectionService selectionService, ILayoutService layoutService,  IDragAndDropService dragAndDropService, SegmentViewModelFactory segmentViewModelFactory)
        {
            this.mSelectionService = selectionService;
            this.mLayoutService = layoutService;
            this.mDragAndDropService = dragAndDropService;
            this.mSegmentViewModelFactory = segmentViewModelFactory;
        }

        /// <summary>
        /// Unlike the segment and port factories, no isInDictionary flag is taken.
        /// </summary>
        public NetworkViewModel CreateNetworkViewModel(Network network)
        {
            return new NetworkViewModel(network, this.mSelectionService, this.mLayoutService, this.mDragAndDropService, this.mSegmentViewModelFactory);
        }

    }

    public class UplinkViewModelFactory
    {
        private ISelectionService mSelectionService;

        public UplinkViewModelFactory(ISelectionService selectionService)
        {
            this.mSelectionService = selectionService;
        }

        /// <summary>
        /// Uplink view models get only the selection service.
        /// </summary>
        public UplinkViewModel CreateUplinkViewModel(Uplink uplink)
        {
            return new UplinkViewModel(uplink, this.mSelectionService);
        }

    }
}
