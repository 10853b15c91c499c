using System;
using System.Windows.Controls;

namespace Vector.HardwareConfigurator.ConfigurationInterface.View
{
    /// <summary>
    /// The log panel: shows the lines written through the LoggerService, the newest last.
    /// </summary>
    public partial class Logger : UserControl
    {
        public Logger()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appends the line and scrolls to it. Lines written from another thread (the device
        /// watcher) are handed to the view's dispatcher.
        /// </summary>
        public void AddLogInput(string line)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(() => AddLogInput(line));
                return;
            }
            LogTextBox.AppendText(line + Environment.NewLine);
            LogTextBox.ScrollToEnd();
        }
    }
}
