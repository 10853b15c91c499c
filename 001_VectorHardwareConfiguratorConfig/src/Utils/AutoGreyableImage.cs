/*
 * An Image that greys itself while disabled. The IsEnabled metadata override routes each change to
 * a handler. When disabled, the handler swaps Source for a Gray32Float copy and puts the original
 * bitmap in an ImageBrush opacity mask, so its alpha shape is kept. When enabled again, the
 * handler puts the original back.
 */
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
            IsEnabledProperty.OverrideMetadata(typeof(AutoGreyableImage), new FrameworkPropertyMetadata(true, OnAutoGreyScaleImageIsEnabledPropertyChanged));
        }
        private static void OnAutoGreyScaleImageIsEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            bool isEnabled = System.Convert.ToBoolean(args.NewValue);
            if (source is AutoGreyableImage image && image.Source != null)
            {
                if (!isEnabled)
                {
                    // The bitmap is reloaded from the text of Source, so the greying depends on
                    // Source.ToString() giving a URI that BitmapImage can load.
                    BitmapImage bitmapImage = new BitmapImage(new System.Uri(image.Source.ToString()));
                    image.Source = new FormatConvertedBitmap(bitmapImage, PixelFormats.Gray32Float, null, 0);
                    image.OpacityMask = new ImageBrush(bitmapImage);
                }
                else
                {
                    // Re-enabling restores the bitmap inside the FormatConvertedBitmap set above; a
                    // source first set while disabled is kept as it is.
                    if (image.Source is FormatConvertedBitmap greyBitmap)
                    {
                        image.Source = greyBitmap.Source;
                    }
                    image.OpacityMask = null;
                }
            }
        }
    }
}
