// Stand-in for the maker's assembly Vector.HardwareConfigurator.XLApi: a plain replacement
// holding only what the configuration program calls.
using System;

namespace Vector.HardwareConfigurator.XLApi
{
    /// <summary>Thrown when the device asked for is not connected.</summary>
    public class DeviceNotFoundException : Exception
    {
        public DeviceNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when the device drops the connection as a written configuration tells it to (e.g.
    /// the Ethernet uplink the host used was switched off).
    /// </summary>
    public class ExpectedDisconnectException : Exception
    {
        public ExpectedDisconnectException(string message) : base(message)
        {
        }
    }
}
