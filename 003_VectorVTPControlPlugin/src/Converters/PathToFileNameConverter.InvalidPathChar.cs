namespace Vector.VTP.ControlPlugin.Converters
{
    using System.IO;

    public partial class PathToFileNameConverter
    {
        /// <summary>
        /// Tells whether the path holds a character that no path may contain; such a text is
        /// shown as it is.
        /// </summary>
        /// <param name="path">The path to check.</param>
        /// <returns><c>true</c> if the path contains an invalid character.</returns>
        private static bool ContainsInvalidPathChar(string path)
        {
            return path.IndexOfAny(Path.GetInvalidPathChars()) >= 0;
        }
    }
}
