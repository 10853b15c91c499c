namespace Vector.VTP.ControlPlugin.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Converts a double value to a fractional double value that can be used for
    /// overlay controls that indicate percentage progress bars, etc
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class DoubleValueToFractionConverter : AbstractConverter, IValueConverter
    {
        /// <summary>
        /// Gets a value indicating whether this <see cref="DoubleValueToFractionConverter"/> should convert
        /// back and forth between value and the fractional value.
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <param name="targetType">this should specify double</param>
        /// <param name="parameter">indicates the value scaling factor (must be an int)</param>
        /// <param name="culture">not used</param>
        /// <returns>returns double </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int scale = 1;
            // Only an int above 1 scales the value. A string parameter, which is what plain XAML
            // supplies, or 0, 1 or a negative number keeps the scale at 1, so there is no division
            // by zero.
            if ((parameter is int) && ((int)parameter) > 1)
            {
                scale = (int)parameter;
            }

            if (value == null)
            {
                return 0.0;
            }

            // we only convert to a double value
            if (targetType != typeof(double))
            {
                return 0.0;
            }

            // The value must be a boxed double, because a boxed int fails the unboxing cast.
            // Example: value 75 with parameter 100 gives 0.75.
            return ((double)value) / scale;
        }

        /// <summary>
        /// Convert back operation to fraction back again double value.
        /// </summary>
        /// <param name="value">the value to convert</param>
        /// <param name="targetType">this should specify double</param>
        /// <param name="parameter">indicates the value scaling factor (must be an int)</param>
        /// <param name="culture">not used</param>
        /// <returns>returns double </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int scale = 1;
            if ((parameter is int) && ((int)parameter) > 1)
            {
                scale = (int)parameter;
            }

            if (value == null)
            {
                return 0.0;
            }

            // we only convert to a double value
            if (targetType != typeof(double))
            {
                return 0.0;
            }

            // This is the inverse of Convert with the same scale rule. Example: 0.75 with
            // parameter 100 gives 75.
            return ((double)value) * scale;
        }
    }
}
