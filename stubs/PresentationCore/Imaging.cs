// Runtime stand-in of WPF's System.Windows.Media.ImageSource and Imaging.BitmapImage (PresentationCore) under
// Mono, not used at compile time: an image is kept as the address it was made from; nothing is decoded or drawn.
using System;

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }

        /// <summary>Marks the start of setting the image's address (ISupportInitialize); nothing is loaded.</summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
