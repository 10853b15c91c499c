using System.ComponentModel;
using Vector.VTP.Control;
using Vector.VTP.ControlPlugin.Properties;

namespace Vector.VTP.ControlPlugin.ViewModels
{
    /// <summary>
    /// Display item for one interrupt moderation state. The state is set once in the constructor
    /// and never changes, so Name always returns the same label for a given instance.
    /// </summary>
    public class InterruptModeration : INotifyPropertyChanged
    {
        #region Data

        /// <summary>
        /// Interupt moderation state
        /// </summary>
        public VInterruptModerationState InterruptModerationState { get; }

        /// <summary>
        /// Calculated property, returns interrupt moderation state as string
        /// </summary>
        public string Name
        {
            get
            {
                // Only Enabled counts as enabled. Every other value of
                // VInterruptModerationState gets the disabled label.
                if (InterruptModerationState == VInterruptModerationState.Enabled)
                {
                    return Resources.NetworkSettingsTabInteruptModerationEnabled;
                }

                return Resources.NetworkSettingsTabInteruptModerationDisabled;
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// This constructor is used for interrupt moderation setting.
        /// </summary>
        /// <param name="interruptModerationState">state of interupt moderation setting</param>
        public InterruptModeration(VInterruptModerationState interruptModerationState)
        {
            // This is the only place the state is assigned, since the property is get-only.
            InterruptModerationState = interruptModerationState;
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
