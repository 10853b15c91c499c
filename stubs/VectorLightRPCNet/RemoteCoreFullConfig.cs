// Stand-in for the remote-core configuration record of the RPC library (VectorLightDrpc.Net);
// not the real one. It keeps named fields and writes them as "name=value" lines.
namespace VectorLightDrpc.Net
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The full configuration of a remote-core connection, in serialized form.
    /// </summary>
    public class RemoteCoreFullConfig
    {
        private readonly Dictionary<string, string> mFields = new Dictionary<string, string>();

        /// <summary>
        /// Reads a configuration written by <see cref="Serialize"/>; fields it does not know stay as they are.
        /// </summary>
        public RemoteCoreFullConfig(string serialized)
        {
            foreach (var line in (serialized ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = line.IndexOf('=');
                if (separator > 0)
                {
                    mFields[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
                }
            }
        }

        public string SessionIdentifier
        {
            get { string value; return mFields.TryGetValue("SessionIdentifier", out value) ? value : string.Empty; }
            set { mFields["SessionIdentifier"] = value ?? string.Empty; }
        }

        public string Serialize()
        {
            return string.Join("\n", mFields.Select(field => field.Key + "=" + field.Value));
        }
    }
}
