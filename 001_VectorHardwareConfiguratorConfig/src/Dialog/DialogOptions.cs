namespace Vector.HardwareConfigurator.ConfigurationInterface.Dialog
{
    /// <summary>
    /// Possible button sets of a pop up dialog.
    /// </summary>
    public enum ButtonOptions
    {
        /// <summary>
        /// OK
        /// </summary>
        OK = 0,
        /// <summary>
        /// Yes and No
        /// </summary>
        YesNo = 1,
        /// <summary>
        /// OK and Cancel
        /// </summary>
        OKCancel = 2,
    }

    /// <summary>
    /// Possible answers of a pop up dialog.
    /// </summary>
    public enum CloseOptions
    {
        /// <summary>
        /// No answer
        /// </summary>
        NotSet = 0,
        /// <summary>
        /// Yes
        /// </summary>
        Yes = 1,
        /// <summary>
        /// No
        /// </summary>
        No = 2,
        /// <summary>
        /// Cancel
        /// </summary>
        Cancel = 3,
        /// <summary>
        /// OK
        /// </summary>
        OK = 4,
    }
}
