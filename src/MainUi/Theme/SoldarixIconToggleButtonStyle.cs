/*
 * These handlers switch an Image between the BitmapSource held in its Tag and a gray copy as the
 * Image is enabled or disabled. Image_Loaded applies whatever state the element has when it loads.
 * Image_IsEnabledChanged takes the new state from the event args rather than the property, then
 * applies it the same way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MainUi.Theme
{
    public class SoldarixIconToggleButtonStyle : ResourceDictionary
    {
        public SoldarixIconToggleButtonStyle()
        {
        }

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {
            var img = sender as Image;
            if (img != null && img.Tag is BitmapSource source)
            {
                if (img.IsEnabled)
                {
                    img.Source = source;
                }
                else
                {
                    // A new converted bitmap is built on every disable, and BeginInit and EndInit
                    // must bracket setting Source and DestinationFormat, as FormatConvertedBitmap
                    // requires.
                    var bitmapSource = new FormatConvertedBitmap();
                    bitmapSource.BeginInit();
                    bitmapSource.Source = source;
                    bitmapSource.DestinationFormat = PixelFormats.Gray8;
                    bitmapSource.EndInit();
                    img.Source = bitmapSource;

                    img.OpacityMask = new ImageBrush(source);
                }
            }
        }

        private void Image_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var img = sender as Image;
            if (img != null)
            {
                if (img.Tag is BitmapSource source)
                {
                    if ((bool)e.NewValue)
                    {
                        img.Source = source;
                    }
                    else
                    {
                        var bitmapSource = new FormatConvertedBitmap();
                        bitmapSource.BeginInit();
                        bitmapSource.Source = source;
                        bitmapSource.DestinationFormat = PixelFormats.Gray8;
                        bitmapSource.EndInit();
                        img.Source = bitmapSource;

                        // Without this mask, pixels that were transparent in the source would show
                        // as solid gray.
                        img.OpacityMask = new ImageBrush(source);
                    }
                }
            }
        }
    }
}
