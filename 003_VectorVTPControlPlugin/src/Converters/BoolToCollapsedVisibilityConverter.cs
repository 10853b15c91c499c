namespace Vector.VTP.ControlPlugin.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Bool value to visibility converter.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToCollapsedVisibilityConverter : AbstractConverter, IValueConverter
    {
        /// <summary>
        /// Convert true to visible and false to collapsed.
        /// </summary>
        /// <param name="value">Bool value to convert.</param>
        /// <param name="targetType">Unused parameter.</param>
        /// <param name="parameter">Unused parameter.</param>
        /// <param name="culture">Unused parameter.</param>
        /// <returns>(<see cref="Visibility.Visible"/>|<see cref="Visibility.Collapsed"/>).</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool, because null or any other type throws on the cast.
            // Collapsed, unlike Hidden, also frees the element's layout space.
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Convert (<see cref="Visibility.Visible"/>|<see cref="Visibility.Collapsed"/>) to bool.
        /// </summary>
        /// <param name="value">Visibility value to back convert.</param>
        /// <param name="targetType">Unused parameter.</param>
        /// <param name="parameter">Unused parameter.</param>
        /// <param name="culture">Unused parameter.</param>
        /// <returns>(true or false).</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden and Collapsed both map back to false, and only Visible yields true. A value
            // that is not a Visibility throws on the cast.
            return (Visibility)value == Visibility.Visible;
        }
    }
}
