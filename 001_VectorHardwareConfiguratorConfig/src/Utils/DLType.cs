using Microsoft.Win32;
using System;
using Vector.HardwareConfigurator.ConfigurationInterface.Dialog;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Util;
using System.Xml.Schema;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    /// <summary>
    /// Message Type for the Segment Creation Area.
    /// </summary>
    public enum DLType
    {
        /// <summary>
        /// Destination: None; Source: None
        /// </summary>
        k_to_,

        /// <summary>
        /// Destination: VP; Source: PP
        /// </summary>
        kPPtoVP,

        /// <summary>
        /// Destination: None; Source: PP
        /// </summary>
        kPPto_,

        /// <summary>
        /// Destination: VP; Source: None
        /// </summary>
        k_toVP,

        /// <summary>
        /// Destination: PP; Source: PP
        /// </summary>
        kPPtoPP,

        /// <summary>
        /// Destination: VP; Source: VP
        /// </summary>
        kVPtoVP
    }
}
