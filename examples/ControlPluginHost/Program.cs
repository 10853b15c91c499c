// Example host of part 003: it does the host tool platform's part for ControlPlugin and no more
// (create, initialize, show the views as tabs, forward tab changes, help, connection updates and
// shutdown, show what the plug-in publishes). It is no host program.
namespace ControlPluginHost
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    using Vector.VTP.ControlPlugin;
    using Vector.VTP.Core.Plugin.AddInViews_V2;

    internal static class Program
    {
        /// <summary>
        /// Arguments: none or "usb [hwType] [hwIndex]" for a USB device, "tcp address" for a device on the network.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            var application = new Application();
            var host = new Host("Platform Manager", CultureInfo.CurrentUICulture.Name);
            return application.Run(new HostWindow(host, CreateConnection(args)));
        }

        private static IKernelConnection CreateConnection(string[] args)
        {
            if (args.Length >= 2 && args[0] == "tcp")
            {
                return new TcpKernelConnection(args[1]);
            }

            var hwType = args.Length >= 2 ? int.Parse(args[1]) : 0;
            var hwIndex = args.Length >= 3 ? int.Parse(args[2]) : 0;
            return new UsbKernelConnection(hwType, hwIndex);
        }
    }

    /// <summary>
    /// The host window: the plug-in's views as tabs, a connection bar and a status line.
    /// </summary>
    internal class HostWindow : Window, ISubscriber
    {
        private readonly IHost mHost;
        private readonly IKernelConnection mConnection;
        private readonly TabControl mTabs = new TabControl();
        private readonly TextBox mAddress = new TextBox { Width = 200 };
        private readonly TextBlock mStatus = new TextBlock();
        private ControlPlugin mPlugin;

        public HostWindow(IHost host, IKernelConnection connection)
        {
            mHost = host;
            mConnection = connection;
            Title = host.Name;
            Width = 1000;
            Height = 700;

            var connect = new Button { Content = "Connect (tcp)", Margin = new Thickness(5, 0, 0, 0) };
            connect.Click += (sender, e) => mPlugin.OnConnectionUpdate(new TcpKernelConnection(mAddress.Text));
            var connectionBar = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5) };
            connectionBar.Children.Add(mAddress);
            connectionBar.Children.Add(connect);

            var layout = new DockPanel();
            DockPanel.SetDock(connectionBar, Dock.Top);
            DockPanel.SetDock(mStatus, Dock.Bottom);
            layout.Children.Add(connectionBar);
            layout.Children.Add(mStatus);
            layout.Children.Add(mTabs);
            Content = layout;

            Loaded += (sender, e) => StartPlugin();
            mTabs.SelectionChanged += Tabs_SelectionChanged;
            KeyDown += (sender, e) => { if (e.Key == Key.F1) { mPlugin.HelpRequested(); } };
            Closed += (sender, e) => { mPlugin.Shutdown(); mHost.EventHubService.Unsubscribe(this); };
        }

        /// <summary>
        /// What the plug-in publishes (status, help topic, loader lock) is shown on the status line.
        /// </summary>
        public void OnMessage(IPluginGenericMessage message)
        {
            message.Acknowledged = true;
            Dispatcher.BeginInvoke(new Action(() => mStatus.Text = message.MessageId + ": " + message.Parameters));
        }

        private void StartPlugin()
        {
            mHost.EventHubService.Subscribe(this);
            mPlugin = new ControlPlugin();
            mPlugin.Initialize(mHost, mConnection, this);
            foreach (var view in mPlugin.Views)
            {
                mTabs.Items.Add(new TabItem { Header = view.Title, Content = view.Content, Tag = view });
            }
        }

        private void Tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source != mTabs) { return; }

            foreach (var tab in e.RemovedItems.OfType<TabItem>())
            {
                mPlugin.ViewDeactivated((View)tab.Tag);
            }

            foreach (var tab in e.AddedItems.OfType<TabItem>())
            {
                mPlugin.ViewActivated((View)tab.Tag);
            }
        }
    }
}
