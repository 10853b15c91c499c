// Stand-in for the host tool platform's host object, its event hub and its kernel connections
// (Vector.VTP.Core.Plugin.AddInViews_V2); not the host.
namespace Vector.VTP.Core.Plugin.AddInViews_V2
{
    using Vector.VTP.Core.Plugin.AddInViews_V2.Base;

    /// <summary>
    /// The host as an add-in sees it.
    /// </summary>
    public interface IHost
    {
        /// <summary>
        /// UI culture name, e.g. "en-US".
        /// </summary>
        string Locale { get; }

        string Name { get; }

        IEventHubService EventHubService { get; }
    }

    public class Host : IHost
    {
        public Host(string name, string locale)
        {
            Name = name;
            Locale = locale;
            EventHubService = new EventHub();
        }

        public string Locale { get; private set; }

        public string Name { get; private set; }

        public IEventHubService EventHubService { get; private set; }
    }

    /// <summary>
    /// The kernel's connection to a device.
    /// </summary>
    public interface IKernelConnection
    {
    }

    public interface IUsbConnection : IKernelConnection
    {
        int HwType { get; }

        int HwIndex { get; }
    }

    public interface ITcpConnection : IKernelConnection
    {
        string IpAddress { get; }
    }

    public interface IRemoteCoreConnection : IKernelConnection
    {
        string SerializedConfig { get; }
    }

    public class UsbKernelConnection : IUsbConnection
    {
        public UsbKernelConnection(int hwType, int hwIndex)
        {
            HwType = hwType;
            HwIndex = hwIndex;
        }

        public int HwType { get; private set; }

        public int HwIndex { get; private set; }
    }

    public class TcpKernelConnection : ITcpConnection
    {
        public TcpKernelConnection(string ipAddress)
        {
            IpAddress = ipAddress;
        }

        public string IpAddress { get; private set; }
    }
}

namespace Vector.VTP.Core.Plugin.AddInViews_V2.Base
{
    using System.Collections.Generic;

    /// <summary>
    /// The host's message hub between the host and its add-ins.
    /// </summary>
    public interface IEventHubService
    {
        void Subscribe(ISubscriber subscriber);

        void Unsubscribe(ISubscriber subscriber);

        void Publish(IPluginGenericMessage message);
    }

    /// <summary>
    /// Hands each published message to every subscriber, in the order they subscribed.
    /// </summary>
    public class EventHub : IEventHubService
    {
        private readonly List<ISubscriber> mSubscribers = new List<ISubscriber>();

        public void Subscribe(ISubscriber subscriber)
        {
            lock (mSubscribers)
            {
                if (!mSubscribers.Contains(subscriber))
                {
                    mSubscribers.Add(subscriber);
                }
            }
        }

        public void Unsubscribe(ISubscriber subscriber)
        {
            lock (mSubscribers)
            {
                mSubscribers.Remove(subscriber);
            }
        }

        public void Publish(IPluginGenericMessage message)
        {
            ISubscriber[] subscribers;
            lock (mSubscribers)
            {
                subscribers = mSubscribers.ToArray();
            }

            foreach (var subscriber in subscribers)
            {
                subscriber.OnMessage(message);
            }
        }
    }
}
