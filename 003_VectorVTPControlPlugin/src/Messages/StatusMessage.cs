namespace Vector.VTP.ControlPlugin.Messages
{
    using System.Drawing;
    using GalaSoft.MvvmLight.Messaging;

    /// <summary>
    /// A message.
    /// </summary>
    public class StatusMessage : NotificationMessage
    {
        /// <summary>
        /// Gets or sets the status code.
        /// 0 - information
        /// 100 - warning
        /// 200 - error.
        /// 300 - success.
        /// </summary>
        /// <value>
        /// The status code.
        /// </value>
        public int StatusCode { get; set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <value>The image.</value>
        public Bitmap Image { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusMessage" /> class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="statusCode">The status code.</param>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="image">The image.</param>
        public StatusMessage(object sender, int statusCode, string title, string message, Bitmap image)
            : base(sender, message)
        {
            // This overload forwards the sender to the base class, so receivers can see who raised
            // the status; the protected one leaves the sender unset.
            this.StatusCode = statusCode;
            this.Title = title;
            // The bitmap is stored as a reference, not a copy, so disposing it elsewhere also
            // affects what receivers see.
            this.Image = image;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusMessage" /> class.
        /// </summary>
        /// <param name="statusCode">The status code.</param>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="image">The image.</param>
        protected StatusMessage(int statusCode, string title, string message, Bitmap image) : base(message)
        {
            // This constructor is meant for subclasses that have no sender, such as plugin status
            // messages. The code is stored as given, with no check against the documented levels.
            this.StatusCode = statusCode;
            this.Title = title;
            this.Image = image;
        }
    }
}
