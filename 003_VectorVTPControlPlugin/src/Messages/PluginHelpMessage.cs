namespace Vector.VTP.ControlPlugin.Messages
{
    using System;
    using Vector.VTP.Core.Plugin.AddInViews_V2;

    /// <summary>
    /// The plugin help message.
    /// </summary>
    internal class PluginHelpMessage : IPluginGenericMessage
    {
        /// <summary>
        /// The parameters.
        /// </summary>
        private Tuple<string, uint> mParameters;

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
                // This fixed identifier is how the receiver tells a help request apart, so
                // changing the text breaks the match on the receiving side.
                return "ShowHelpTopic";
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
                // The tuple comes back as a plain object, so receivers must cast it to
                // Tuple<string, uint> to read the topic and the ID.
                return this.mParameters;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginHelpMessage"/> class.
        /// </summary>
        /// <param name="topic">The topic.</param>
        /// <param name="id">The identifier.</param>
        public PluginHelpMessage(string topic, uint id)
        {
            // The order topic then ID matters because the receiver reads Item1 and Item2 by
            // position.
            this.mParameters = new Tuple<string, uint>(topic, id);
        }
    }
}
