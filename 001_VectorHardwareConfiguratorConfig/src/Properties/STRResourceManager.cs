using System.Linq;
using Vector.HardwareConfigurator.ConfigurationInterface.Properties;
using Vector.HardwareConfigurator.ConfigurationInterface.Utils;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Properties
{
    public sealed class STRResourceManager : Singleton<STRResourceManager>
    {
        /// <summary>
        /// Returns a string of the given key and options
        /// </summary>
        /// <param name="key">The key identifies the String in the Resources</param>
        /// <param name="options">These are the variable parts identified by {x}, beginning with 0 for the first option</param>
        /// <returns>The string, if no options are given the key will be returned</returns>
        public string GetString(string key, params string[] options)
        {
            // With no options the key is returned untouched, so braces in it are never read as
            // placeholders.
            if (options.Count() == 0) { return key; }
            // The key acts as the format string, so ("Port {0}", "3") gives "Port 3".
            return string.Format(key, options);
        }
    }
}
