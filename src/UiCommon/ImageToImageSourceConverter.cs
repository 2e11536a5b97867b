/*
 * Lets a WPF binding show a System.Drawing.Image by passing it to
 * ConverterHelper.ImageToImageSource. The conversion runs one way only.
 */
namespace UiCommon
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Common;

    /// <summary>Converter to convert a <see cref="System.Drawing.Image"/> to a <see cref="ImageSource"/>.</summary>
    /// <seealso cref="ConverterBase"/>
    [ValueConversion(typeof(System.Drawing.Image), typeof(ImageSource))]
    public class ImageToImageSourceConverter : ConverterBase
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a System.Drawing.Image reaches the helper as null, so the
            // helper's handling of null decides what the binding receives.
            return ConverterHelper.ImageToImageSource(value as System.Drawing.Image);
        }

        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // DoNothing keeps the binding from updating the source.
            return System.Windows.Data.Binding.DoNothing;
        }
    }
}
