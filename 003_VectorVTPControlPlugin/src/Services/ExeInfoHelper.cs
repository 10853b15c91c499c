namespace Vector.VTP.ControlPlugin.Services
{
    using System;
    using System.Xml.Serialization;
    using Vector.VTP.Control;

    /// <summary>
    /// Used for (de)serializing one &lt;Executable&gt; item of the &lt;Executables&gt; list in the
    /// config.xml of an application.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true)]
    public class ExeInfoHelper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExeInfoHelper"/> class with the defaults of
        /// a single executable application: started on activation, no arguments, no restart.
        /// </summary>
        public ExeInfoHelper()
        {
            AutostartMode = VAutostartMode.Active;
            CmdLineArgs = string.Empty;
            RestartOn = 0;
        }

        /// <summary>
        /// Gets or sets the name under which the executable is started and shown.
        /// </summary>
        public string Alias
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the path of the executable, relative to the installation folder.
        /// </summary>
        public string ExecPath
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the arguments the executable is started with.
        /// </summary>
        public string CmdLineArgs
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the restart setting of the executable.
        /// </summary>
        public uint RestartOn
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the mode with which the executable is started.
        /// </summary>
        public VAutostartMode AutostartMode
        {
            get;
            set;
        }
    }
}
