namespace Vector.VTP.ControlPlugin
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Sequence helpers of the plugin.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Returns the only element of the sequence, or null when it is empty or holds more than one.
        /// </summary>
        public static T SingleOrNull<T>(this IEnumerable<T> source) where T : class
        {
            return source.SingleOrNull(item => true);
        }

        /// <summary>
        /// Returns the only element that matches, or null when none or more than one matches.
        /// </summary>
        public static T SingleOrNull<T>(this IEnumerable<T> source, Func<T, bool> predicate) where T : class
        {
            var matches = source.Where(predicate).Take(2).ToList();
            return matches.Count == 1 ? matches[0] : null;
        }
    }
}
