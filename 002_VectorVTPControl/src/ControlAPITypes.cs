using System.Runtime.InteropServices;

namespace Vector.VTP.Control
{
    /// <summary>
    /// Literal representing the Response type used for the communication.
    /// </summary>
    /// <include file='..\Utilities\XMLComments\managed.xml' path='docs/doc' />
    public enum VResponseType
    {
        /// <summary>
        /// Literal representing only the Response.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Literal stating that the information represents a VTP.
        /// </summary>
        Vtp = 1,
        /// <summary>
        /// Literal stating that the information represents a legacy protocol.
        /// </summary>
        Legacy = 2
    }

    ///<summary>
    /// Literal that is used to define which OS the network adapter is assigned to.
    ///</summary>
    public enum VAdapterOsAssignment
    {
        /// <summary>Specifies that the interface is assigned to the Geneva OS</summary>
        cGpos = 0,
        /// <summary>Specifies that the interface is assigned to the POSIX OS</summary>
        cRtos =1
    };

    ///<summary>
    /// Struct that represents an XL driver version information.
    ///</summary>
    [ StructLayout( LayoutKind.Sequential, Pack = 1 ) ]
    public struct XLVersionStruct
    {
        /// <summary> 
        /// XLBuild. 
        /// </summary>
        public uint bld;
        /// <summary>
        ///  XLRelease.
        /// </summary>
        public uint min;
        /// <summary>
        ///  XLVersion.
        /// </summary>
        public uint maj;
    }

    /// <summary>
    /// This is the compact form of XLVersionStruct and has the same field order: build, release,
    /// version. Sequential layout with Pack = 1 leaves no padding. XLVersionStruct therefore takes
    /// 12 bytes, with bld at offset 0, min at 4 and maj at 8. This form takes 4 bytes, with bld at
    /// offsets 0-1, min at 2 and maj at 3. Here build holds at most 65535, and release and version
    /// hold at most 255 each. Larger values from the 12-byte form do not fit. Reordering the fields
    /// or changing their types changes the byte layout.
    /// </summary>
    [ StructLayout( LayoutKind.Sequential, Pack = 1 ) ]
    public struct XLVersionStruct32
    {
        /// <summary> 
        ///  XLBuild. 
        /// </summary>
        public ushort bld;
        /// <summary>
        ///  XLRelease.
        /// </summary>
        public byte min;
        /// <summary>
        ///  XLVersion.
        /// </summary>
        public byte maj;
    }

    /// <summary>
    /// Literal that represents the MTU size. 
    /// </summary>
    public enum VMtuSize
    {
        /// <summary>
        /// Sets the driver to not set the MTU size on an interface.  
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Sets the driver to set the MTU size on an interface to 1500 bytes.  
        /// </summary> 
        Bytes1500 = 1500,
        /// <summary>
        /// Sets the driver to set the MTU size on an interface to 4074 bytes.  
        /// </summary>
        Bytes4074 = 4074,
        /// <summary>
        /// Sets the driver to set the MTU size on an interface to 9000 bytes.  
        /// </summary>
        Bytes9000 = 9000
    };

    /// <summary>
    /// Enumeration for describing the possible network connection states.
    /// </summary>
    public enum VNetworkConnectionState
    {
        /// <summary>Unknown connection state.</summary>
        Unknown = 0,
        /// <summary> The interface is disconnected </summary>
        Disconnected,
        /// <summary>The interface is connected</summary>
        Connected
    };

    ///<summary>
    ///Literal that is used to define the Interface MAC Address identifying what the physical media the NIC talks over.
    ///</summary>
    public enum VNetworkInterfaceType
    {
        /// <summary> Network Interface unknown</summary>
        Unknown = 0,
        /// <summary> Network Interface Ethernet/IEEE 802.3</summary>
        EthernetCSMACD = 6,
        /// <summary> Network Interface Wireless 802.11</summary>
        WlanIEEE80211 = 71
    };

    /// <summary>
    /// Enumeration for specifying whether the interrupt moderation capability is enabled (Bounded Latency) or disabled (Best Effort).
    /// </summary>
    public enum VInterruptModerationState
    {
        /// <summary>
        /// Unknown state. When set by user <see cref="VtpControl.IApplicationControl"/> will not accept this value.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Interrupt Moderation is disabled on the interface.
        /// </summary>
        Disabled,
        /// <summary>
        /// Interrupt Moderation is enabled on the interface.
        /// </summary>
        Enabled
    }
}
