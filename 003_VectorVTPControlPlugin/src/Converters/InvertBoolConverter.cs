namespace Vector.VTP.ControlPlugin.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Invert boolean value converter.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class InvertBoolConverter : AbstractConverter, IValueConverter
    {
        /// <summary>
        /// Return the inverted value of a bool
        /// </summary>
        /// <param name="value">Bool value to invert.</param>
        /// <param name="targetType">Unused parameter</param>
        /// <param name="parameter">Unused parameter</param>
        /// <param name="culture">Unused parameter</param>
        /// <returns>Inverted bool value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool bVal;
            // Only a boxed true reaches this branch, and it yields false. False, null and non-bool
            // values all fall through and yield true.
            if (value is bool && (bVal = (bool)value))
            {
                return !bVal;
            }

            return true;
        }

        /// <summary>
        /// Calling ConvertBack just returns Converter(value).
        /// </summary>
        /// <param name="value">Bool value to invert.</param>
        /// <param name="targetType">Unused parameter</param>
        /// <param name="parameter">Unused parameter</param>
        /// <param name="culture">Unused parameter</param>
        /// <returns>Inverted bool value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inversion is its own inverse, so both directions share one mapping, and null becomes
            // true here as well.
            return Convert(value, targetType, parameter, culture);
        }
    }
}
