namespace Vector.VTP.ControlPlugin
{
    /// <summary>
    /// Service for the <see cref="AdminChangePasswordWindow"/>.
    /// </summary>
    public interface IAdminPasswordChangeWindowService
    {
        /// <summary>
        /// Opens the <see cref="AdminChangePasswordWindow"/>.
        /// </summary>
        /// <param name="dataContext">The <see cref="ViewModels.AdminChangePasswordViewModel"/> to be used as <see cref="System.Windows.FrameworkElement.DataContext"/> for the <see cref="AdminChangePasswordWindow"/>.</param>
        /// <returns><see cref="bool"/> indicating the same as the result of invoking <see cref="System.Windows.Window.ShowDialog"/> on the window.</returns>
        bool? ShowDialog(ViewModels.AdminChangePasswordViewModel dataContext);
    }

}
