// Stand-in for the maker's assembly Vector.HardwareConfigurator.Model.Utils: a plain replacement
// holding only what the configuration program calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Vector.HardwareConfigurator.Model.Utils
{
    /// <summary>
    /// Small helpers for chaining calls on values and sequences.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>Runs the action on the value.</summary>
        public static void Let<T>(this T value, Action<T> action)
        {
            action(value);
        }

        /// <summary>Runs the action on the value unless it is null.</summary>
        public static void Maybe<T>(this T value, Action<T> action) where T : class
        {
            if (value != null)
            {
                action(value);
            }
        }

        /// <summary>Runs the action on every element, in order.</summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// The text of the enum value's <see cref="DescriptionAttribute"/>, or its name without one.
        /// </summary>
        public static string Description(this Enum value)
        {
            string name = value.ToString();
            FieldInfo field = value.GetType().GetField(name);
            DescriptionAttribute attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? name;
        }
    }
}
