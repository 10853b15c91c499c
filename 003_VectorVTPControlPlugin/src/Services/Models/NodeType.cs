namespace Vector.VTP.ControlPlugin.Services.Models
{
    /// <summary>
    /// Type of the network Node.
    /// </summary>
    public enum NodeType
    {
        /// <summary>
        /// Empty Node
        /// </summary>
        EmptyNode = 0,

        /// <summary>
        /// Base Node.
        /// </summary>
        BaseNode = 1,

        /// <summary>
        /// hardware Node.
        /// </summary>
        HardwareNode = 2,

        /// <summary>
        /// Channel Node.
        /// </summary>
        ChannelNode = 3,

        /// <summary>
        /// Assignment Node.
        /// </summary>
        AssignmentNode = 4,

        /// <summary>
        /// Settings Node.
        /// </summary>
        SettingsNode = 5
    }
}
