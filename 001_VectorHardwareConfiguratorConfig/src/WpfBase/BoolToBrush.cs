using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace WpfBase
{
    /// <summary>
    /// Converts a bool into one of two brushes, e.g. to paint a limit red when it is reached.
    /// </summary>
    public class BoolToBrush : IValueConverter
    {
        /// <summary>
        /// The brush for true.
        /// </summary>
        public Brush TrueColor { get; set; }

        /// <summary>
        /// The brush for false (and for any value that is not true).
        /// </summary>
        public Brush FalseColor { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? TrueColor : FalseColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
