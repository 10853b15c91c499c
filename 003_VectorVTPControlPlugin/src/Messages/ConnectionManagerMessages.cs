namespace Vector.VTP.ControlPlugin.Messages
{
    /// <summary>
    /// Marks the start and end of a synchronization.
    /// </summary>
    internal enum SychronizationType
    {
        Start,
        End
    }

    /// <summary>
    /// Connection events. The connection count can change without the active device changing.
    /// </summary>
    public enum DeviceConnectionType
    {
        ActiveConnectionChanged, /*!< Device might be connected or disconnected. */
        ConnectionBroken, /*!< Device connection is broken e.g. USB cable is pulled. */
        ConnectionAdded, /*!< A device has been added e.g. by plugging 2nd USB cable. */
        ConnectionRemoved /*!< A device has been removed, e.g. the 2nd USB connection removed. */
    }

    /// <summary>
    /// Status reported by a service about device reachability and data requests.
    /// </summary>
    public enum ServiceNotificationType
    {
        /// <summary>
        /// Notification type informing if a device is available
        /// </summary>
        Available,

        /// <summary>
        /// Notification type informing if a device is not reachable
        /// </summary>
        NotReachable,

        /// <summary>
        /// Notification type informing if a tool is requesting data
        /// </summary>
        RequestingData,

        /// <summary>
        /// Notification type informing if a tool requested data
        /// </summary>
        RequestedData,

        /// <summary>
        /// Notification type informing if an error occurred
        /// </summary>
        Error
    }
}
