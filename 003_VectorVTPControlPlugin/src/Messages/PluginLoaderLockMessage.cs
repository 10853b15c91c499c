namespace Vector.VTP.ControlPlugin.Messages
{
    using System;
    using Vector.VTP.Core.Plugin.AddInViews_V2;

    /// <summary>
    /// The plugin loader lock message.
    /// </summary>
    internal class PluginLoaderLockMessage : IPluginGenericMessage
    {
        /// <summary>
        /// The parameters.
        /// </summary>
        private Tuple<string, bool> mParameters;

        /// <summary>
        /// Gets or sets a value indicating whether [acknowledged].
        /// </summary>
        /// <value>
        ///    <c>true</c> if [acknowledged]; otherwise, <c>false</c>.
        /// </value>
        public bool? Acknowledged { get; set; }

        /// <summary>
        /// Gets a generic identifier for this message.
        /// The pair SenderID and MessageID must be globally unique in runtime.
        /// </summary>
        /// <value>The message id.</value>
        public string MessageId
        {
            get
            {
                // This fixed identifier is how a lock request is recognized, so renaming it
                // separates senders from receivers.
                return "PluginLoaderLock";
            }
        }

        /// <summary>
        /// Gets message parameters.
        /// This may be empty, and must be a serializable vStandard type.
        /// </summary>
        /// <value>The parameters.</value>
        public object Parameters
        {
            get
            {
                // The parameters come back typed as object, so receivers must cast them to
                // Tuple<string, bool> to get the plugin name and the lock flag.
                return this.mParameters;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginLoaderLockMessage"/> class.
        /// </summary>
        /// <param name="pluginName">Name of the plugin.</param>
        /// <param name="isLocked">if set to <c>true</c> [is locked].</param>
        public PluginLoaderLockMessage(string pluginName, bool isLocked)
        {
            // Item1 holds the plugin name and Item2 holds true to lock or false to unlock; the
            // tuple cannot be changed once built.
            this.mParameters = new Tuple<string, bool>(pluginName, isLocked);
        }
    }
}
