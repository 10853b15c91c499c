namespace Vector.VTP.ControlPlugin.Services
{
    using Vector.VTP.Control;

    /// <summary>
    /// Composite of Application Installation Info of Vector.VTP and the size of the Application.
    /// </summary>
    internal class SetupInfo
    {
        #region Constructor and Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SetupInfo"/> class.
        /// </summary>
        /// <param name="info">Current Application Installation Info.</param>
        /// <param name="size">Size of the app.</param>
        public SetupInfo(VtpApplicationSetupInfo info, long size)
        {
            // Size is a relative weight: 1000 plus the file lengths in thousands of bytes. The
            // install progress is computed from the sum of these weights.
            VtpApplicationSetupInfo = info;
            Size = size;
        }
        #endregion

        /// <summary>
        /// Gets current Application Installation Info.
        /// </summary>
        public VtpApplicationSetupInfo VtpApplicationSetupInfo { get; private set; }

        /// <summary>
        /// Gets size of the app.
        /// </summary>
        public long Size { get; private set; }
    }
}
