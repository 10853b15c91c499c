/*
 * Wraps one VMtuSize value in a read-only view model and turns it into a localized label that says
 * whether jumbo frames are on and gives the size in bytes.
 */
using System;
using System.ComponentModel;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.Properties;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    public class MaximumTransmissionUnit : INotifyPropertyChanged
    {
        #region Data

        public VMtuSize MtuSize { get; }

        public string Name
        {
            get
            {
                    // Only Bytes1500 gets the jumbo-frames-disabled label; every other VMtuSize
                    // value is shown as enabled.
                    string mtuSizeDecription = MtuSize == VMtuSize.Bytes1500 ? Resources.NetworkSettingsTabJumboFrameDisabled : Resources.NetworkSettingsTabJumboFrameEnabled;
                    // The D format writes the enum's underlying integer rather than its member
                    // name, so the label shows a number.
                    return String.Format("{0} ({1:D} Bytes)", mtuSizeDecription, MtuSize);
            }
        }

        #endregion
        #region Constructor

        /// <param name="mtuSize">interface mtu setting</param>
        public MaximumTransmissionUnit(VMtuSize mtuSize)
        {
            // MtuSize is get-only and set only here, so Name gives the same text for the object's
            // whole life.
            MtuSize = mtuSize;
        }
        #endregion

        #region PropertyChanged Event Handlers

        /// <summary>
        /// PropertyChanged Event Handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Notify UI that a Property has changed
        /// </summary>
        /// <param name="propertyname">Property that has changed</param>
        void RaisePropertyChanged(string propertyname)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }
        #endregion
    }
}
