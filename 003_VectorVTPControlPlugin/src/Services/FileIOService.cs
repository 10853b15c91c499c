namespace Vector.VTP.ControlPlugin.Services
{
    using Microsoft.Win32;

    /// <summary>
    /// Settings used to configure the <see cref="OpenFileDialog"/>.
    /// </summary>
    public struct FileLoadSettings
    {
        /// <summary>
        /// These fields mirror the OpenFileDialog options. Because this is a struct, the default
        /// value has a null filter, a null directory and a file-exists check of false.
        /// </summary>
        public bool CheckFileExists;
        public string Filter;
        /// <summary>
        /// FilterIndex is one-based, so with the filter "Text|*.txt|All|*.*", the value 2 selects
        /// "All".
        /// </summary>
        public int FilterIndex;
        public string InitialDirectory;
        public string InitialFileName;
        public string Title;
    }

    /// <summary>
    /// Interface declaring the functionality offered by the <see cref="FileIOService"/>.
    /// </summary>
    public interface IFileIOService
    {
        /// <summary>
        /// Opens the <see cref="OpenFileDialog"/>.
        /// </summary>
        /// <param name="defaultPath">The default path is the Documents folder of the current user.</param>
        /// <param name="fileExtension"> Specifies the default extension that will be appended to the file name.</param>
        /// <param name="filter">The file types listed in the dialog's drop-down menu.</param>
        /// <returns>Full filename extended by the path as a string .</returns>
        string OpenFileLoadDialog(string defaultPath, string fileExtension, string filter);

        /// <summary>
        /// Opens the <see cref="OpenFileDialog"/>.
        /// </summary>
        /// <param name="settings"><see cref="FileLoadSettings"/>.</param>
        /// <returns>Full filename extended by the path as a string .</returns>
        string OpenFileLoadDialog(FileLoadSettings settings);

        /// <summary>
        /// Opens the <see cref="SaveFileDialog"/>.
        /// </summary>
        /// <param name="defaultPath">The default path is the Documents folder of the current user.</param>
        /// <param name="fileExtension">Specifies the default extension that will be appended to the file name.</param>
        /// <param name="filter">The file types listed in the dialog's drop-down menu.</param>
        /// <returns>Full filename extended by the path as a string .</returns>
        string OpenFileSaveDialog(string defaultPath, string fileExtension, string filter);
    }
}
