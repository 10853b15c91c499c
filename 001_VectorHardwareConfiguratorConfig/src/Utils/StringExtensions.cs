/*
 * Returns name unchanged if otherNames lacks it. Otherwise it strips a trailing postfix+digits,
 * truncates to Configuration.NAME_LENGTH, and appends postfix plus the smallest free number from
 * 1. Example: "Port_2" among {"Port_1","Port_2"} becomes "Port", then "Port_3".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    internal static class StringExtensions
    {
        public static string UniqueName(this String name, IEnumerable<String> otherNames, string postfix = "_")
        {
            // postfix is inserted into the pattern as regex text, not escaped.
            Regex regex = new Regex(postfix + "[0-9]+$");
            List<String> otherNamesList = otherNames.ToList<String>();

            if (!otherNamesList.Contains(name))
                return name;

            name = regex.Replace(name, String.Empty);
            name = name.Substring(0, Math.Min(name.Length, Configuration.NAME_LENGTH));

            for (int i = 1; ; ++i)
            {
                string nextName = name + postfix + i.ToString();
                if (!otherNamesList.Contains(nextName))
                    return nextName;

            }

        }
    }
}
