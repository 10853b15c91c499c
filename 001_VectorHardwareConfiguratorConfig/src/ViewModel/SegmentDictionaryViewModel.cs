/*
 * Keeps the list of preset segments offered for the selected hardware variant, and tracks how many
 * segments the layout uses against the variant's maximum. The constructor subscribes to the layout
 * and hardware services, and their events drive all updates. A hardware variant change rebuilds
 * Segments through LoadVariant. A max-segments change copies the new limit. Segment add and remove
 * events recount UsedSegment from the layout service and update MaxSegmentReached from it.
 */
#region Imports

using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.ViewModel;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils.Factory;
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using Vector.HardwareConfigurator.Plugins;
using Vector.HardwareConfigurator.XLApi;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Segment = Vector.HardwareConfigurator.ConfigurationInterface.Item.Model.Segment;

#endregion

namespace Vector.HardwareConfigurator.ConfigurationInterface.ViewModel
{
    /// <summary>
    /// ViewModel class for the Segment Dictionary
    /// </summary>
    public class SegmentDictionaryViewModel : ViewModelBase
    {
        #region fields

        /// <summary>
        /// Builds the view models for the preset switch and link segments in LoadVariant.
        /// </summary>
        private readonly SegmentViewModelFactory mSegmentVmFactory;
        private readonly ILayoutService mLayoutService;
        private readonly IHardwareService mHardwareService;

        #endregion

        #region props

        public ObservableCollection<SegmentViewModel> Segments
        {
            get { return mSegments; }
            set
            {
                Set(ref mSegments, value);
            }
        }
        /// <summary>
        /// Starts empty rather than null, so LoadVariant can clear and fill it before any setter
        /// call.
        /// </summary>
        private ObservableCollection<SegmentViewModel> mSegments = new ObservableCollection<SegmentViewModel>();

        #endregion

        #region ctor

        public SegmentDictionaryViewModel(ILayoutService layoutService, SegmentViewModelFactory segmentVmFactory, IHardwareService hardwareService)
        {
            mSegmentVmFactory = segmentVmFactory;
            mLayoutService = layoutService;
            mHardwareService = hardwareService;

            // Nothing is loaded here, so MaxAvailableSegment stays 0 and Segments stays empty
            // until the services raise their first events or LoadVariant is called directly.
            mLayoutService.MaxAvailableSegmentsChanged += MLayoutService_MaxAvailableSegmentChanged;
            mHardwareService.HardwareVariantChanged += MHardwareService_HardwareVariantChanged;
            mLayoutService.SegmentAdded += OnSegmentAdded;
            mLayoutService.SegmentRemoved += OnSegmentRemoved;
        }
        #endregion

        #region properties

        public bool MaxSegmentReached
        {
            get { return mMaxSegmentReached; }
            set { Set(ref mMaxSegmentReached, value); }
        }
        private bool mMaxSegmentReached = false;

        public int MaxAvailableSegment
        {
            get
            { return mMaxAvailableSegment; }
            set { Set(ref mMaxAvailableSegment, value); }
        }
        private int mMaxAvailableSegment;

        public int UsedSegment
        {
            get { return mUsedSegment; }
            set { Set(ref mUsedSegment, value); }
        }
        private int mUsedSegment;

        #endregion

        #region EventHandler

        /// <summary>
        ///     Is triggered at the beginning if a new device is selected on Hardware Config
        /// </summary>
        private void MLayoutService_MaxAvailableSegmentChanged(object sender, EventArgs e)
        {
            // MaxSegmentReached is not recomputed here, so it keeps its value until the next
            // segment add or remove.
            MaxAvailableSegment = mLayoutService.MaxAvailableSegments;
        }

        /// <summary>
        ///     Triggered if the maximum number of Reached or left
        /// </summary>
        private void OnMaxSegmentReached(object sender, bool v)
        {
            MaxSegmentReached = v;
        }

        /// <summary>
        ///     Is triggered if a new Segment is added
        /// </summary>
        private void OnSegmentAdded(object sender, Segment segment)
        {
            // The count is read from the layout service rather than incremented, so UsedSegment
            // mirrors the service after every add.
            UsedSegment = mLayoutService.SegmentsCount();
            // Only exact equality sets the flag. With MaxAvailableSegment 4, adding the fourth
            // segment sets it. A count above the maximum leaves the flag as it was.
            if (UsedSegment == MaxAvailableSegment)
            {
                MaxSegmentReached = true;
            }
        }

        /// <summary>
        ///     Is triggered if a new Segment is removed
        /// </summary>
        private void OnSegmentRemoved(object sender, Segment segment)
        {
            UsedSegment = mLayoutService.SegmentsCount();
            // Any removal that leaves the count at or below the limit clears the flag. With a
            // maximum of 4, going from 4 to 3 segments gives 3 <= 4, so the flag becomes false.
            if (UsedSegment <= MaxAvailableSegment)
            {
                MaxSegmentReached = false;
            }
        }

        /// <summary>
        ///     Is triggered if a new HW Variant is selected at the Hardware Selection View
        /// </summary>
        private void MHardwareService_HardwareVariantChanged(object sender, EventArgs e)
        {
            LoadVariant(mHardwareService.HardwareVariant);
        }

        #endregion
        #region methods

        /// <summary>
        ///     Fills the Segment dictionary with the preset segments of the selected variant
        /// </summary>
        /// <param name="variant"> the added variant</param>
        public void LoadVariant(IHWVariant variant)
        {
            // Clearing first means presets of the previously selected variant never remain
            // alongside the new ones.
            Segments.Clear();

            if (variant.SupportsSwitch)
            {
                // Both per-segment port counts must have values whenever SupportsSwitch is true,
                // because .Value on an empty nullable throws InvalidOperationException.
                var s = new Switch(Segment.kSwitch, variant.NumberOfPhysicalPortsPerSegment.Value,
                    variant.NumberOfVirtualPortsPerSegment.Value);
                // The switch is added before the link, so a variant supporting both lists the
                // switch first.
                Segments.Add(mSegmentVmFactory.CreateSegmentViewModel(s, true));
            }
            if (variant.SupportsLink)
            {
                var s = new DirectLink(Segment.kLink);
                Segments.Add(mSegmentVmFactory.CreateSegmentViewModel(s, true));
            }
        }
        #endregion

    }
}
