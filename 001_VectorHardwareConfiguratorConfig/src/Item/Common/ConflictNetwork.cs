/*
 * An observable row that pairs a device with a list of network names, a validity flag and a
 * Resolve choice. Only Valid and Solve raise change notifications; Networks and Device do not.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using Vector.HardwareConfigurator.Model.AbstractDataModel;


namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Common
{
    public class ConflictNetwork : ObservableObject
    {
        public ConflictNetwork() { }

		public List<string> Networks { get; set; } = new List<string>();

        private bool mValid;
        private Resolve mSolve;

        public ConfigurationCommon.XL_DEVICE Device { get; set; }

        /// <summary>
        /// The serial number is padded to six digits, so serial 42 shows as "(000042)"; longer
        /// numbers print in full.
        /// </summary>
        public string DeviceName => Device.HwType.ToString() + " (" + Device.SerialNumber.ToString("000000") + ")";


        public bool Valid
        {
            get => mValid;
            set => Set(ref mValid, value);
        }
        [System.ComponentModel.ReadOnly(false)]
        public Resolve Solve
        {
            get => mSolve;
            set => Set(ref mSolve, value);

        }
	}
}
