/*
 * These are image event handlers that swap an Image between the BitmapSource stored in its Tag and
 * a grayscale copy of it, depending on whether the Image is enabled. Image_Loaded sets the first
 * look from IsEnabled, and Image_IsEnabledChanged repeats the work on each later change, so both
 * must be attached for the picture to follow the state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace MainUi.Theme
{
    public partial class SoldarixIconButtonStyle : ResourceDictionary
    {
        public SoldarixIconButtonStyle()
        {
        }

        /// <summary>
        /// If the sender is not an Image, or its Tag is not a BitmapSource, the Image is left
        /// untouched.
        /// </summary>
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
                    var bitmapSource = new FormatConvertedBitmap();
                    bitmapSource.BeginInit();
                    bitmapSource.Source = source;
                    bitmapSource.DestinationFormat = PixelFormats.Gray8;
                    bitmapSource.EndInit();
                    img.Source = bitmapSource;

                    // Gray8 has no alpha channel, so the converted copy loses transparency;
                    // masking with the original bitmap gives the transparent areas back.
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
                        // Only Source is restored here; a mask left from an earlier disable stays
                        // set, and it matches the original's alpha.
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

                        img.OpacityMask = new ImageBrush(source);
                    }
                }
            }
        }
    }
}
