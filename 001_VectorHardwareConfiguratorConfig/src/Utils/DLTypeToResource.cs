using Vector.HardwareConfigurator.ConfigurationInterface.Item.Model;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    /// <summary>
    /// Converter to manage the <see cref="DataTemplate"/> of the <see cref="DirectLink"/>.
    /// </summary>
    [ValueConversion(typeof(DLType), typeof(DataTemplate))]
    public sealed class DLTypeToResource : IValueConverter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DLTypeToResource"/> class.
        /// </summary>
        public DLTypeToResource()
        {
            this.Value = new DataTemplate();
            // The template dictionary is loaded once per converter instance and reused for every
            // conversion.
            this.canvaDLResourceDictionnary = new ResourceDictionary { Source = new Uri("pack://application:,,,/Vector.HardwareConfigurator.WPFInterface;component/Resource/Template/DirectLinkDataTemplate.xaml", UriKind.RelativeOrAbsolute) };
        }

        /// <summary>
        /// Gets or sets the Value.
        /// </summary>
        /// <value>
        /// The Value.
        /// </value>
        public DataTemplate Value { get; set; }

        /// <summary>
        /// Gets or sets the Resource dictionary over the DLrouteType.
        /// </summary>
        /// <value>
        /// The ressource dictionary.
        /// </value>
        private ResourceDictionary canvaDLResourceDictionnary { get; set; }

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
            // A value that is not a DLType returns null without any lookup.
            if (!(value is DLType))
            {
                return null;
            }

            // "DL_to_" is also the key used for any DLType value not listed below.
            string imgName = "DL_to_";

            switch (value)
            {
                case DLType.k_to_:
                    imgName = "DL_to_";
                    break;
                // k_toVP, kPPtoVP and kPPto_ all share the "DLPPtoVP" template.
                case DLType.k_toVP:
                case DLType.kPPtoVP:
                case DLType.kPPto_:
                    imgName = "DLPPtoVP";
                    break;
                case DLType.kVPtoVP:
                    imgName = "DLVPtoVP";
                    break;
                case DLType.kPPtoPP:
                    imgName = "DLPPtoPP";
                    break;

            }

            // The "as" cast gives null when the entry is not a DataTemplate.
            this.Value = this.canvaDLResourceDictionnary[imgName] as DataTemplate;
            return this.Value;
        }

        /// <summary>
        /// Convert from the canvas uid to the DLroute type.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>DLRoute Type Object.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The canvas Uid maps back to a DLType, and several Uids collapse to k_toVP. A kPPtoVP
            // or kPPto_ value therefore comes back as k_toVP. Uids are compared case-sensitively,
            // and any other Uid, including "DL_to_", returns null.
            switch (value)
            {
                case Canvas canvas:
                    switch (canvas.Uid)
                    {
                        case "DLPPTo_":
                        case "DL_ToVP":
                        case "DLPPtoVP":
                            return DLType.k_toVP;
                        case "DLPPtoPP":
                            return DLType.kPPtoPP;
                        case "DLVPtoVP":
                            return DLType.kVPtoVP;

                    }

                    break;
            }

            return null;
        }
    }
}
