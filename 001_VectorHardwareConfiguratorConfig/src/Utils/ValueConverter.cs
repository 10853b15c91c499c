using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Vector.Networkinterfaces.ConfigData.Uplink;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    /// <summary>
    ///  Converter to manage the visibility of Properties Grid.
    ///  This converter uses the type of the Item selected as a parameter to manage the visibility of the properties.
    ///  This converter is called in GridViewlStyle.xaml on Actipro Grid control.
    /// </summary>
    [ValueConversion(typeof(Object), typeof(Visibility))]
    public sealed class ObjectToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectToVisibilityConverter"/> class.
        /// </summary>
        public ObjectToVisibilityConverter()
        {
             // Every visibility starts collapsed, so an item type stays hidden in the grid unless
             // the XAML that declares the converter sets its visibility.
             NoneVisibility =  Visibility.Collapsed;
             NetworkVisibility =  Visibility.Collapsed;
             SegmentVisibility =  Visibility.Collapsed;
             VirtualPortVisibility =  Visibility.Collapsed;
             UplinkVisibility =  Visibility.Collapsed;
             PhysicalPortVisibility =  Visibility.Collapsed;

        }

        /// <summary>
        /// Gets or sets the None visibility.
        /// </summary>
        /// <value>
        /// The None visibility.
        /// </value>
        public Visibility NoneVisibility { get; set; }

        /// <summary>
        /// Gets or sets the Network visibility.
        /// </summary>
        /// <value>
        /// The Network visibility.
        /// </value>
        public Visibility NetworkVisibility { get; set; }

        /// <summary>
        /// Gets or sets the Segment visibility.
        /// </summary>
        /// <value>
        /// The Segment visibility.
        /// </value>
        public Visibility SegmentVisibility { get; set; }

        /// <summary>
        /// Gets or sets the PhysicalPort visibility.
        /// </summary>
        /// <value>
        /// The PhysicalPort visibility.
        /// </value>
        public Visibility PhysicalPortVisibility { get; set; }

        /// <summary>
        /// Gets or sets the VirtualPort visibility.
        /// </summary>
        /// <value>
        /// The VirtualPort visibility.
        /// </value>
        public Visibility VirtualPortVisibility { get; set; }

        /// <summary>
        /// Gets or sets the Uplink visibility.
        /// </summary>
        /// <value>
        /// The Uplink visibility.
        /// </value>
        public Visibility UplinkVisibility { get; set; }


        /// <summary>
        /// Convert value.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Value International converted.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value and any type not listed below both fall through to NoneVisibility.
            if (value != null)
            {
                // Cases are tested in order, so a value that matches more than one listed type
                // gets the visibility of the first matching case.
                switch (value)
                {
                    case PhysicalPort physical:
                        return this.PhysicalPortVisibility;

                    case VirtualPort virtualPort:
                        return this.VirtualPortVisibility;

                    case Network network:
                        return this.NetworkVisibility;

                    case Segment segment:
                        return this.SegmentVisibility;

                    case Uplink uplink:
                        return this.UplinkVisibility;

                }
            }

            return this.NoneVisibility;
        }

        /// <summary>
        /// Convert value from the destination to the source.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Value converted into international.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is used one way only; nothing is converted back to the source.
            return null;
        }
    }

    /// <summary>
    /// Convert a bool into a source descrition of images.
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(bool), typeof(ImageSource))]
    public sealed class BoolToImgSrc : IValueConverter
    {
        /// <summary>
        /// Convert the type source into type destination.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Image Source.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only false gives the error image. True, null and non-bool values all return null, so
            // no image is shown.
            switch (value)
            {
                case bool _:
                    bool isEm = (bool)value;
                    if (!isEm)
                    {
                        const string path = "pack://application:,,,/Vector.HardwareConfigurator.WPFInterface;component/Resource/Images/PNG/Error_32.PNG";
                        // A new ImageSource is built from the pack URI on every conversion;
                        // nothing is cached.
                        return new ImageSourceConverter().ConvertFromString(path) as ImageSource;
                    }

                    break;
            }

            return null;
        }

        /// <summary>
        /// Convert value from the destination to the source.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Value converted into the source type.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Converter to manage the <see cref="DataTemplate"/> of the Uplink <see cref='PhysicalPort'/> .
    /// </summary>
    [ValueConversion(typeof(UplinkType), typeof(DataTemplate))]
    public sealed class UplinkTypeToDataTemplate : IValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UplinkTypeToDataTemplate"/> class.
        /// </summary>
        public UplinkTypeToDataTemplate()
        {
            // Value stays an empty template until the first successful conversion replaces it.
            this.Value = new DataTemplate();
            this.ResourceDictionnary = new ResourceDictionary();
        }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        /// <value>
        /// The Value.
        /// </value>
        public DataTemplate Value { get; set; }

        /// <summary>
        /// Gets or sets the Resource dictionary.
        /// </summary>
        /// <value>
        /// The ressource dictionary.
        /// </value>
        private ResourceDictionary ResourceDictionnary { get; set; }

        /// <summary>
        /// Convert value.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Value International converted.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            UplinkType uplink;
            string imgName;

            // A value that is not an UplinkType returns null before any resource dictionary is
            // touched.
            switch (value)
            {
                case UplinkType _:
                    uplink = (UplinkType)value;

                    break;
                default:
                    return null;
            }

            imgName = string.Empty;

            // Each listed case loads a fresh ResourceDictionary from its pack URI. EthMaster
            // gets the port image. Any other value leaves the key empty and keeps
            // whatever dictionary an earlier call loaded.
            switch (uplink)
            {
                case UplinkType.USB:
                    this.ResourceDictionnary = new ResourceDictionary();
                    this.ResourceDictionnary.Source = new Uri("pack://application:,,,/Vector.HardwareConfigurator.WPFInterface;component/Resource/Images/Vector/USB.xaml", UriKind.RelativeOrAbsolute);
                    imgName = "IMGUSB";
                    break;
                case UplinkType.EthMaster:
                    this.ResourceDictionnary = new ResourceDictionary();
                    this.ResourceDictionnary.Source = new Uri("pack://application:,,,/Vector.HardwareConfigurator.WPFInterface;component/Resource/Images/Vector/Port.xaml", UriKind.RelativeOrAbsolute);
                    imgName = "IMGPort";
                    break;
            }

            // The "as" cast gives null when the entry is not a DataTemplate.
            this.Value = this.ResourceDictionnary[imgName] as DataTemplate;

            return this.Value;
        }

        /// <summary>
        /// Convert value from the destination to the source.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Value converted into the source type.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The canvas Uid maps back to a type, and "IMGPort" returns EthMaster. A Uid
            // that is not listed returns null.
            switch (value)
            {
                case Canvas canvas:
                    switch (canvas.Uid)
                    {
                        case "IMGUSB":
                            return UplinkType.USB;
                        case "IMGPort":
                            return UplinkType.EthMaster;
                    }

                    break;
            }

            return null;
        }
    }
}
