using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    public class AutoGreyableImage: Image
    {
        static AutoGreyableImage()
        {
            // Overriding the IsEnabled metadata lets this image swap its own source whenever it is
            // enabled or disabled.
            IsEnabledProperty.OverrideMetadata(typeof(AutoGreyableImage), new FrameworkPropertyMetadata(true, OnAutoGreyScaleImageIsEnabledPropertyChanged));
        }
        private static void OnAutoGreyScaleImageIsEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            bool isEnabled = System.Convert.ToBoolean(args.NewValue);
            if (source is AutoGreyableImage image)
            {
                if (!isEnabled)
                {
                    // The bitmap is reloaded from the current source's URI string, so Source must
                    // be a URI-based image.
                    BitmapImage bitmapImage = new BitmapImage(new System.Uri(image.Source.ToString()));
                    // The grey copy drops transparency, so the original bitmap is used as the
                    // opacity mask to keep the image's shape.
                    image.Source = new FormatConvertedBitmap(bitmapImage, PixelFormats.Gray32Float, null, 0);
                    image.OpacityMask = new ImageBrush(bitmapImage);
                }
                else
                {
                    // Re-enabling expects Source to still be the FormatConvertedBitmap set above,
                    // and restores the bitmap inside it.
                    image.Source = ((FormatConvertedBitmap)image.Source).Source;
                    image.OpacityMask = null;
                }
            }
        }
    }
}
