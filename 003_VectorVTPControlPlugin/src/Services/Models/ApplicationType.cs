namespace Vector.VTP.ControlPlugin.Services.Models
{
    using Vector.VTP.Core.Logging.Logger;
    using Vector.VTP.Core.Plugin.AddInViews_V2;
    using Vector.VTP.Core.Plugin.AddInViews_V2.Base;
    using Vector.VTP.Core.VectorLightRPC;

    /// <summary>
    /// Enumeration of the types of applications, a view is used in.
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// Application type is CANoe.
        /// </summary>
        CANoe = 0,

        /// <summary>
        /// Application type is CANalyzer.
        /// </summary>
        CANalyzer = 1,

        /// <summary>
        /// Application type is CANape.
        /// </summary>
        CANape = 2,

        /// <summary>
        /// Application type is vMeasure.
        /// </summary>
        vMeasure = 3,

        /// <summary>
        /// User defined Application.
        /// </summary>
        UserDefined = 4
    }

    /// <summary>
    /// Interface for the window view.
    /// </summary>
    public interface IWindowViewModel
    {
        /// <summary>
        /// Set the views to be used.
        /// </summary>
        /// <param name="views"> The new views to be used.</param>
        void SetViews(System.Collections.Generic.IEnumerable<IView> views);

        /// <summary>
        /// Display the specified view.
        /// </summary>
        /// <param name="serviceView">View to show.</param>
        void ShowView(System.Windows.FrameworkElement serviceView);
    }

}
