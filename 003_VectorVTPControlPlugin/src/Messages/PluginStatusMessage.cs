namespace Vector.VTP.ControlPlugin.Messages
{
    using System;
    using System.Drawing;
    using Vector.VTP.Core.Plugin.AddInViews_V2;

    /// <summary>
    /// A message
    /// </summary>
    internal class PluginStatusMessage : StatusMessage, IPluginGenericMessage
    {
        /// <summary>
        /// Gets the name of the plugin.
        /// </summary>
        /// <value>The name of the plugin.</value>
        public string PluginName { get; private set; }

        /// <summary>
        /// Gets the name of the plugin view.
        /// </summary>
        /// <value>The name of the plugin view.</value>
        public string PluginView { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether [acknowledged].
        /// </summary>
        public bool? Acknowledged { get; set; }

        /// <summary>
        /// Gets a generic identifier for this message.
        /// </summary>
        public string MessageId => "PluginStatus";

        /// <summary>
        /// Gets the plugin name, the plugin view and the status text, in this order.
        /// </summary>
        public object Parameters => new Tuple<string, string, string>(PluginName, PluginView, Notification);

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginStatusMessage"/> class.
        /// </summary>
        /// <param name="statusCode">The status code.</param>
        /// <param name="pluginName">Name of the plugin.</param>
        /// <param name="pluginView">The plugin view.</param>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="image">The image.</param>
        public PluginStatusMessage(int statusCode, string pluginName, string pluginView, string title, string message, Bitmap image)
            : base(statusCode, title, message, image)
        {
            // The plugin name and view say which plugin view raised the status. The base fields
            // are set first, through the protected constructor, so no sender is recorded.
            this.PluginName = pluginName;
            this.PluginView = pluginView;
        }
    }
}
