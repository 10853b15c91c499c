/*
 * Pins a GridView column's width to the FixedWidth property. Width's metadata is overridden with a
 * coerce callback that returns FixedWidth in place of any width requested from markup or by
 * dragging the header. Changing FixedWidth re-runs that coercion. With FixedWidth left at its NaN
 * default, Width is coerced to NaN, which GridViewColumn treats as auto width.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Resource.Template
{
    // https://social.msdn.microsoft.com/forums/vstudio/en-US/30511103-2410-4d85-9ca3-fdb0fd65d532/custom-gridview-column-resizing
    // https://stackoverflow.com/questions/26208545/wpf-listview-last-gridviewcolumn-adjusting/26209126#26209126
    // https://stackoverflow.com/questions/24436444/wpf-cant-size-last-column-in-listview-correctly
    public class FixedWidthColumn : GridViewColumn
    {
        public static readonly DependencyProperty FixedWidthProperty;

        static FixedWidthColumn()
        {
            FixedWidthProperty = DependencyProperty.Register("FixedWidth", typeof(double), typeof(FixedWidthColumn),
                new FrameworkPropertyMetadata(double.NaN, OnFixedWidthChanged));
            // Overriding Width for this type only means every width assigned to a FixedWidthColumn
            // passes through OnCoerceWidth first.
            WidthProperty.OverrideMetadata(typeof(FixedWidthColumn), new FrameworkPropertyMetadata(null, OnCoerceWidth));
        }


        public double FixedWidth
        {
            get { return (double)GetValue(FixedWidthProperty); }
            set { SetValue(FixedWidthProperty, value); }
        }

        private static void OnFixedWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var column = o as FixedWidthColumn;
            // CoerceValue makes Width re-run OnCoerceWidth, so a new FixedWidth takes effect at
            // once rather than at the next width change.
            if (column != null)
                column.CoerceValue(WidthProperty);
        }

        /// <summary>
        /// baseValue, the width actually requested, is discarded for FixedWidthColumn instances; it
        /// is returned only for other objects.
        /// </summary>
        private static object OnCoerceWidth(DependencyObject o, object baseValue)
        {
            var column = o as FixedWidthColumn;
            if (column != null)
                return column.FixedWidth;
            return baseValue;
        }
    }
}
