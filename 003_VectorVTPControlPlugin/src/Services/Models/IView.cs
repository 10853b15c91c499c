namespace Vector.VTP.ControlPlugin.Services.Models
{
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// Interface describring what the service expects as a view model.
    /// </summary>
    public interface IView
    {
        /// <summary>
        /// Name of the view
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Image of the View
        /// </summary>
        System.Drawing.Bitmap Image { get; set; }

        /// <summary>
        /// Eventually subviews that belong to the current view
        /// </summary>
        List<IView> SubViews { get; set; }

        /// <summary>
        /// Contentcontrol that contains the content of the actual view
        /// </summary>
        FrameworkElement Content { get; set; }
    }

}
