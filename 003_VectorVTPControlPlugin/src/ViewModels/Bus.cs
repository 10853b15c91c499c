using System;
using GalaSoft.MvvmLight;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.Services.Models;
using VTPModule;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /// <summary>
    /// Represntating class of an Assignable Bus.
    /// </summary>
    public class Bus : ViewModelBase
    {
        /// <summary>
        /// Backingfield of the ApplicationType-Property.
        /// </summary>
        private ApplicationType mApplicationType;
        /// <summary>
        /// Backingfield of the MaxNumberOfChannels-Property.
        /// </summary>
        private uint mMaxNumberOfChannels;
        /// <summary>
        /// Retrives the VXlBustype as a String.
        /// </summary>
        public string BusName => BusType.ToString();

        /// <summary>
        /// Getter and setter of the BusType-Property.
        /// </summary>
        public VXlBusType BusType { get; set; }

        /// <summary>
        /// Getter and setter of the ApplicationType-Property.
        /// Every time a value is set, the RaisePropertyChanged-method will be called to invoke the update.
        /// </summary>
        public ApplicationType ApplicationType
        {
            get { return mApplicationType; }
            set
            {
                mApplicationType = value;
                RaisePropertyChanged("ApplicationType");
            }
        }

        /// <summary>
        /// Getter and setter of the MaxNumberOfChannels-Property
        /// Every time a value is set, the RaisePropertyChanged-method will be called to invoke the update.
        /// </summary>
        public uint MaxNumberOfChannels
        {
            get { return mMaxNumberOfChannels; }
            set
            {
                // The value is clamped to 64, so setting 100 stores 64 and setting 64 or less is
                // stored as is.
                mMaxNumberOfChannels = value >= 64 ? 64 : value;
                RaisePropertyChanged("MaxNumberOfChannels");
            }
        }
    }
}
