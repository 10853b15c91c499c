namespace Vector.VTP.ControlPlugin.Services
{
    using System.Windows;

    /// <summary>
    /// Interface declaring the functionality offered by the <see cref="ControlPlugin"/>.
    /// </summary>

    public interface IWindowService
    {
        /// <summary>
        /// Opens the specified <paramref name="window"/>.
        /// </summary>
        /// <param name="window">The window that will be opened.</param>
        /// <returns><see langword="bool"/>? indicating the same as the result of invoking
        ///            <see cref="System.Windows.Window.ShowDialog"/> on the <paramref name="window"/>.</returns>
        bool? ShowDialog(Window window);

        /// <summary>
        /// Opens a <see cref="MessageBox"/> with the specified <paramref name="title"/> and the specified <paramref name="text"/>.
        /// </summary>
        /// <param name="title">The title of the information that is displayed on the title bar.</param>
        /// <param name="text">The text that will be displayed. If the string is longer than the window can handle, the text is wrapped.</param>
        /// <param name="buttons">Possible buttons that are displayed on the <see cref="MessageBox"/>. Default is <see cref="MessageBoxButton.OKCancel"/>.</param>
        /// <param name="icon"><see cref="MessageBoxImage"/> indicating the icon that is used in the <see cref="MessageBox"/> . Default is <see cref="MessageBoxImage.Exclamation"/>.</param>
        /// <returns><see langword="bool"/>? derived from the result of the <see cref="MessageBox"/>.</returns>
        bool? ShowMessage(string title, string text, MessageBoxButton buttons = MessageBoxButton.OKCancel, MessageBoxImage icon = MessageBoxImage.Exclamation);

        /// <summary>
        /// Gets a value that represents the window handle <see cref="System.IntPtr"/>.
        /// </summary>
        System.IntPtr Handle { get; }
    }
}
