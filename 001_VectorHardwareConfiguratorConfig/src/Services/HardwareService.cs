/*
 * Keeps the hardware variant, index and configuration currently in use and raises the matching
 * change event whenever one of them is set to a different value; assigning an equal value does
 * nothing. The constructor stores the instance in the static GetInstance, so that property refers
 * to the most recently constructed service.
 */
using Vector.HardwareConfigurator.Model.AbstractDataModel;
using System;
using Vector.HardwareConfigurator.Plugins;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    public class HardwareService : IHardwareService
    {

        private readonly ISelectionService mSelectionService;

        public static HardwareService GetInstance { get; set; }

        public HardwareService(ISelectionService selectionService)
        {
            mSelectionService = selectionService;
            GetInstance = this;
        }

        private IHWVariant mHardwareVariant;
        public IHWVariant HardwareVariant
        {
            get { return mHardwareVariant; }
            set
            {
                if (mHardwareVariant == value)
                    return;

                mHardwareVariant = value;
                HardwareVariantChanged?.Invoke(this, new EventArgs());
            }
        }

        private int mHardwareIndex;
        public int HardwareIndex
        {
            get { return mHardwareIndex; }
            set
            {
                if (mHardwareIndex == value)
                    return;

                mHardwareIndex = value;
                HardwareIndexChanged?.Invoke(this, new EventArgs());
            }
        }

        private HardwareConfiguration mHardwareConfiguration;
        public HardwareConfiguration HardwareConfiguration
        {
            get { return mHardwareConfiguration; }
            set
            {
                if (mHardwareConfiguration == value)
                    return;

                // The selection is cleared before the new configuration is stored and announced,
                // so HardwareConfigurationChanged handlers find it already empty rather than
                // holding items from the old configuration.
                mSelectionService.Selection.Clear();
                mHardwareConfiguration = value;
                HardwareConfigurationChanged?.Invoke(this, new EventArgs());
            }
        }

        public event EventHandler HardwareVariantChanged;
        public event EventHandler HardwareConfigurationChanged;
        public event EventHandler HardwareIndexChanged;
    }
}
