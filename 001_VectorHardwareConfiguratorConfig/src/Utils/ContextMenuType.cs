namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    /// <summary>
    /// Possible context menu entries for the layout viewer.
    /// </summary>
    public enum ContextMenuType
    {
        /// <summary>
        /// Type for rename context menu entry.
        /// </summary>
        RENAME,

        /// <summary>
        /// Type for add context menu entry.
        /// </summary>
        ADD,


        /// <summary>
        /// Type for delete context menu entry.
        /// </summary>
        DELETE,

        /// <summary>
        /// Type for copy context menu entry.
        /// </summary>
        COPY,

        /// <summary>
        /// Type for paste context menu entry.
        /// </summary>
        PASTE,

        /// <summary>
        /// Type for assign context menu entry.
        /// </summary>
        ASSIGN,

        /// <summary>
        /// Type for pass/stop context menu entry.
        /// </summary>
        PASSSTOP,

        /// <summary>
        /// Type for priority context menu entry.
        /// </summary>
        PRIO,

        /// <summary>
        /// Type for identify context menu entry.
        /// </summary>
        IDENTIFY
    }
}
