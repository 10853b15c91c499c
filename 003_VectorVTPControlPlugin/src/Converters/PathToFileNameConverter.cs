namespace Vector.VTP.ControlPlugin.Converters
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Converter for converting a string representing a full directory path
    /// to the file name represented by the path.
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public partial class PathToFileNameConverter : AbstractConverter, IValueConverter
    {
        /// <summary>
        /// Converter all directory paths to strings with the represented path's file name.
        /// </summary>
        /// <param name="value">Path of argument type string which value shall be converted.</param>
        /// <param name="targetType">Unused parameter.</param>
        /// <param name="parameter">Unused parameter.</param>
        /// <param name="culture">Unused parameter.</param>
        /// <returns>Name of the converted file.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fullPath = value as string;

            // Null, empty, non-string input (which becomes null) and strings flagged by
            // ContainsInvalidPathChar are returned unchanged and never reach Path.GetFileName.
            if (string.IsNullOrEmpty(fullPath) || ContainsInvalidPathChar(fullPath))
            {
                return fullPath;
            }

            // Returns the text after the last directory separator. Example: "C:\apps\tool.exe"
            // gives "tool.exe", and a trailing separator gives an empty string.
            return Path.GetFileName(fullPath);
        }

        /// <summary>
        /// Path is not kept for backwards. Return value.
        /// </summary>
        /// <param name="value">Given value to convert.</param>
        /// <param name="targetType">Unused parameter.</param>
        /// <param name="parameter">Unused parameter.</param>
        /// <param name="culture">Unused parameter.</param>
        /// <returns>Path of the file.</returns>
        #pragma warning disable RCS1163
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        #pragma warning restore RCS1163
        {
            // Convert drops the directory part, so the displayed name comes back as is, or null
            // for non-string input.
            return value as string;
        }
    }
}
