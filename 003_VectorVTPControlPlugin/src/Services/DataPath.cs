namespace Vector.VTP.ControlPlugin.Services
{
    using System.Xml.Serialization;

    /// <summary>
    /// Container for optional paths required for some applications.
    /// Additional paths maintain a path and are excluded from
    /// MMU to allow read-write support on windows system drive.
    /// </summary>
    public class DataPath
    {
        /// <summary>
        /// Gets or sets a value indicating whether the content of a folder should get overwritten in the write filter exclusion
        /// while installing a newer version of that folder
        /// </summary>
        [XmlAttribute("WriteFilterExclusion")]
        public bool WriteFilterExclusion
        {
            // Passed together with Path to AddAdditionalFolder for each DataPath element.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets path to a folder for adding it to the exclusion list.
        /// Example paths are "Documents and Settings\" and "Program Files\"
        /// </summary>
        [XmlText]
        public string Path
        {
            // The element text is the path, for example <DataPath
            // WriteFilterExclusion="true">Program Files\</DataPath>.
            get;
            set;
        }
    }
}
