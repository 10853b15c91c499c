// Stand-in for the host tool platform's add-in view contracts (Vector.VTP.Core.Plugin.AddInViews_V2);
// not the host. The members are those the host calls on an add-in and those an add-in calls back.
namespace Vector.VTP.Core.Plugin.AddInViews_V2
{
    using System.AddIn.Pipeline;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows;

    /// <summary>
    /// The add-in as the host discovers it.
    /// </summary>
    [AddInBase]
    public interface IApplicationAddIn
    {
        IAddIn AddIn { get; }
    }

    /// <summary>
    /// What the host starts, updates and shuts down.
    /// </summary>
    public interface IAddIn
    {
        string Name { get; }

        IconSet IconSet { get; }

        /// <summary>
        /// Called once after creation, with the host, the kernel's device connection and the host window.
        /// </summary>
        void Initialize(IHost host, IKernelConnection connection, Window parentWindow);

        /// <summary>
        /// The kernel's device connection changed.
        /// </summary>
        void OnConnectionUpdate(IKernelConnection connection);

        /// <summary>
        /// The host closes; the add-in releases what it holds.
        /// </summary>
        void Shutdown();
    }

    /// <summary>
    /// The add-in's pages: the host shows each view as a tab and tells which one is active.
    /// </summary>
    public interface IPluginView
    {
        IEnumerable<View> Views { get; }

        /// <summary>
        /// The user switched to one of the add-in's views.
        /// </summary>
        void ViewActivated(View view);

        /// <summary>
        /// The user left one of the add-in's views.
        /// </summary>
        void ViewDeactivated(View view);

        /// <summary>
        /// The host shows a page that is not one of the add-in's views.
        /// </summary>
        void HostPageShown();

        /// <summary>
        /// The user asked for help on the active view.
        /// </summary>
        void HelpRequested();
    }

    /// <summary>
    /// Kernel commands the host passes to the add-in.
    /// </summary>
    public interface IPluginKernel
    {
        bool Execute(string arguments, IExecutionStatus executionStatus);
    }

    /// <summary>
    /// Receives the messages published on the host's event hub.
    /// </summary>
    public interface ISubscriber
    {
        void OnMessage(IPluginGenericMessage message);
    }

    /// <summary>
    /// Progress of a kernel command.
    /// </summary>
    public interface IExecutionStatus
    {
    }

    /// <summary>
    /// A message on the host's event hub.
    /// </summary>
    public interface IPluginGenericMessage
    {
        bool? Acknowledged { get; set; }

        string MessageId { get; }

        object Parameters { get; }
    }

    /// <summary>
    /// One page of an add-in, shown by the host as a tab.
    /// </summary>
    public class View
    {
        public View(string title, FrameworkElement content)
        {
            Title = title;
            Content = content;
        }

        public string Title { get; private set; }

        public FrameworkElement Content { get; private set; }
    }

    /// <summary>
    /// The add-in's icon in three sizes (16, 32, 48 pixels).
    /// </summary>
    public class IconSet
    {
        public IconSet(Bitmap small, Bitmap medium, Bitmap large)
        {
            Small = small;
            Medium = medium;
            Large = large;
        }

        public Bitmap Small { get; private set; }

        public Bitmap Medium { get; private set; }

        public Bitmap Large { get; private set; }
    }
}
