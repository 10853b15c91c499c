namespace Vector.VTP.ControlPlugin.Services
{
    /// <summary>
    /// Status codes the RPC services hand to their callbacks.
    /// </summary>
    public enum VResults
    {
        /// <summary>
        /// The request succeeded.
        /// </summary>
        OK = 0
    }
}
