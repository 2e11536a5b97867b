/*
 * An Image that keeps a full-colour bitmap in ImgSource and switches its displayed Source between
 * that bitmap and a grayscale copy. ChangeImageSource reads a boolean new value: true shows the
 * original and false shows the gray version. Nothing changes while ImgSource is null.
 */
namespace UiCommon
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for AutoGrayImage.xaml
    /// </summary>
    public partial class AutoGrayImage : Image
    {
        public static readonly DependencyProperty ImgSourceProperty;

        static AutoGrayImage()
        {
            FrameworkPropertyMetadata dependencyMetadata = null;
            // The metadata has no default value, so ImgSource starts as null.
            dependencyMetadata = new FrameworkPropertyMetadata(null);

            ImgSourceProperty = DependencyProperty.Register(
                "ImgSource", typeof(BitmapSource), typeof(AutoGrayImage), dependencyMetadata);
        }

        public AutoGrayImage()
        {
            this.InitializeComponent();
        }

        public BitmapSource ImgSource
        {
            get
            {
                return (BitmapSource)GetValue(ImgSourceProperty);
            }
            set
            {
                SetValue(ImgSourceProperty, value);
            }
        }

        void ChangeImageSource(object sender, DependencyPropertyChangedEventArgs e)
        {
            var autoGrayImage = sender as AutoGrayImage;
            if (autoGrayImage != null && autoGrayImage.ImgSource != null)
            {
                if ((bool)e.NewValue)
                {
                    autoGrayImage.Source = autoGrayImage.ImgSource;
                }
                else
                {
                    // The Gray8 conversion drops transparency. Using the original bitmap as an
                    // opacity mask keeps its transparent areas see-through.
                    FormatConvertedBitmap convertedBitmap = new FormatConvertedBitmap();
                    convertedBitmap.BeginInit();
                    convertedBitmap.Source = autoGrayImage.ImgSource;
                    convertedBitmap.DestinationFormat = PixelFormats.Gray8;
                    convertedBitmap.EndInit();

                    autoGrayImage.Source = convertedBitmap;
                    autoGrayImage.OpacityMask = new ImageBrush(autoGrayImage.ImgSource);
                }
            }
        }
    }
}
