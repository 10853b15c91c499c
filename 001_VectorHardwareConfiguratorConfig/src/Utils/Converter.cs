/*
 * WPF value converters for XAML bindings turn uplink types, bools, nulls, ints, filter types and
 * selected objects into visibilities, images, bools or strings. Each one is configured through its
 * public properties. ConvertBack returns null in every converter, so they are used for one-way
 * display only. CollectionsToCompositeConverter is the multi-value case and merges several bound
 * lists into one list of choices.
 */
using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using Vector.HardwareConfigurator.Model.Utils;
using Vector.Networkinterfaces.ConfigData.Uplink;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    /// <summary>
    /// Each of the three known uplink types maps to its own settable Visibility, and all three
    /// start as Visible, so XAML sets only the ones it wants hidden.
    /// </summary>
    [ValueConversion(typeof(UplinkType), typeof(Visibility))]
    public sealed class UplinkTypeToVisibility : IValueConverter
    {
        public UplinkTypeToVisibility()
        {
            UsbValue = Visibility.Visible;
            EthValue = Visibility.Visible;
            MirrorValue = Visibility.Visible;
        }
        public Visibility UsbValue { get; set; }
        public Visibility EthValue { get; set; }

        public Visibility MirrorValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or any non-UplinkType value gives null rather than a Visibility, which leaves
            // the binding to its fallback.
            if (!(value is UplinkType))
            { return null; }
            switch ((UplinkType)value)
            {
                // The USB uplink type uses UsbValue.
                case UplinkType.USB:
                    return UsbValue;
                case UplinkType.Mirror:
                    return MirrorValue;
                case UplinkType.EthMaster:
                    return EthValue;
                // Any other UplinkType member stays visible, whatever the three properties are set
                // to.
                default:
                    return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType,
        object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class BoolToVisibilityConverter : IValueConverter
    {

        /// <summary>
        /// TrueValue has no initializer, so it starts as Visible, the zero value of the Visibility
        /// enum; with the defaults, true shows the element and false collapses it.
        /// </summary>
        public Visibility TrueValue { get; set; }

        public Visibility FalseValue { get; set; } = Visibility.Collapsed;

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is bool))
            { return null; }
            bool v = (bool)value;
            if (v)
            {
                return TrueValue;
            }
            return FalseValue;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Builds an application pack URI by appending TrueValue or FalseValue directly after the pack
    /// prefix, so each path must begin with a slash and name a resource compiled into the
    /// application.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(ImageSource))]
    public sealed class BoolToImageSrc : IValueConverter
    {

        public string TrueValue { get; set; }
        public string FalseValue { get; set; }

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is bool))
            { return null; }
            bool v = (bool)value;
            // The "as" cast yields null instead of throwing if the converter returns something
            // other than an ImageSource.
            if (v)
                return new ImageSourceConverter().ConvertFromString("pack://application:,,," + TrueValue) as ImageSource;
            else
                return new ImageSourceConverter().ConvertFromString("pack://application:,,," + FalseValue) as ImageSource;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// With the defaults it answers "is null": null gives true and any other object gives false;
    /// swapping the two properties turns it into "is set".
    /// </summary>
    [ValueConversion(typeof(object), typeof(bool))]
    public sealed class ObjectToBoolConverter : IValueConverter
    {
        public ObjectToBoolConverter()
        {
            IsNull = true;
            IsNotNull = false;
        }
        public bool IsNull { get; set; }
        public bool IsNotNull { get; set; }
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return IsNull;
            }

            return IsNotNull;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns BoolValue only for an int equal to IntValue and the negation otherwise; with the
    /// defaults 0 gives true, 5 gives false, and a non-int such as the string "0" also gives false.
    /// </summary>
    [ValueConversion(typeof(int), typeof(bool))]
    public sealed class IntToBoolConverter : IValueConverter
    {
        public IntToBoolConverter()
        {
            IntValue = 0;
            BoolValue = true;
        }
        public int IntValue { get; set; }
        public bool BoolValue { get; set; }

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {

            if (value is int)
            {
                int i = (int)value;
                if (i == IntValue)
                {
                    return BoolValue;

                }

            }


            return !BoolValue;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    [ValueConversion(typeof(FilterType), typeof(string))]
    public sealed class FilterTypeToString : IValueConverter
    {

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {

            // Non-FilterType input, including null, returns null so that the Description extension
            // is never called on it.
            if (!(value is FilterType))
            {
                return null;
            }

            return ((FilterType)value).Description();
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Turns the type of the selected object into a caption; the tests run Port, Network, Segment,
    /// Uplink in that order and the first match wins, while null or any other object gets
    /// NoneSelected.
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public sealed class BoxToStringConverter : IValueConverter
    {
        public BoxToStringConverter()
        {
            NoneSelected = "Nothing Selected";
            NetworkSelected = "Network Selected";
            SegmentSelected = "Segment Selected";
            PortSelected = "Port Selected";
            UplinkSelected = "Uplink Selected";
        }
        public string NoneSelected { get; set; }
        public string NetworkSelected { get; set; }
        public string SegmentSelected { get; set; }
        public string PortSelected { get; set; }
        public string UplinkSelected { get; set; }
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {

            if (value is Port)
            {
                return PortSelected;
            }
            else if (value is Network)
            {
                return NetworkSelected;
            }
            else if (value is Segment)
            {
                return SegmentSelected;
            }
            else if (value is Uplink)
            {
                return UplinkSelected;
            }
            else
            {
                return NoneSelected;

            }



        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Joins the bound lists, in their order, into one list of choices that follows their changes;
    /// a port's blank VLAN entry and its network's valid VLANs make the choices of Default and ForceTagging.
    /// </summary>
    public sealed class CollectionsToCompositeConverter : IMultiValueConverter
    {
        /// <summary>
        /// Each enumerable value is wrapped in a CollectionContainer instead of being copied, so
        /// the composite reflects later changes to observable sources, and the bound order is kept.
        /// </summary>
        public object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            var choices = new CompositeCollection();
            foreach (var value in values)
            {
                // Non-enumerable values such as DependencyProperty.UnsetValue during binding setup
                // are skipped; a string value passes this test and would be added as its
                // characters.
                if (value is System.Collections.IEnumerable collection)
                {
                    choices.Add(new CollectionContainer() { Collection = collection });
                }
            }
            // An empty composite is returned when no value is enumerable, so the target gets an
            // empty list rather than null.
            return choices;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
