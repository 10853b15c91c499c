/*
 * Raises port-added, port-removed and configuration-dirty events through one shared instance from
 * Singleton. Each Fire method invokes its handlers synchronously on the caller's thread and does
 * nothing when there are no subscribers.
 */
namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils.Event
{
    using System;
    using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
    public class InternEventManager : Singleton<InternEventManager>
    {


        public event EventHandler<Port> PortAdded;
        public void FirePortAdded(Port port)
        {
            this.PortAdded?.Invoke(this, port);
        }

        public event EventHandler<Port> PortRemoved;
        public void FirePortRemoved(Port port)
        {
            this.PortRemoved?.Invoke(this, port);
        }


        public event EventHandler DirtyEvent;
        public void FireDirtyCfg()
        {
            this.DirtyEvent?.Invoke(this, new EventArgs());
        }





    }
}
