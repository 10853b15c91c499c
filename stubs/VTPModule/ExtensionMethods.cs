// Stand-in for the extension methods of the host's IDL assembly (Vector.VTP.Core.VTPIDL); not the real one.
namespace Vector.VTP.Core.VTPIDL.ExtensionMethods
{
    public static class FlagExtensions
    {
        /// <summary>
        /// True when every bit of the mask is set in the flags.
        /// </summary>
        public static bool Check(this uint flags, uint mask)
        {
            return (flags & mask) == mask;
        }
    }
}
