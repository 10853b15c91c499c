/*
 * Wraps a physical port as an entry for master-port selection lists, shown and named by that
 * port's name.
 */
using System;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Model
{
    public class MasterPort : IComparable
    {
        public readonly PhysicalPort Master;
        public string Name { get { return Master.Name; } }

        public MasterPort(PhysicalPort port)
        {
            Master = port;
        }

        public override string ToString()
        {
            return Master.Name;
        }

        /// <summary>
        /// Orders entries by port name using string comparison.
        /// </summary>
        public int CompareTo(object obj)
        {
            return Name.CompareTo((obj as MasterPort).Name);
        }
    }
}
