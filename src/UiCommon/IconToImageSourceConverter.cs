/*
 * Turns a System.Drawing.Icon into a WPF image source for one-way bindings. The icon is first
 * rendered to a bitmap, and ConverterHelper.ImageToImageSource then builds the image source from
 * it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using Common;

namespace UiCommon
{
    using System.Windows.Data;

    // ref: https://stackoverflow.com/questions/30990491/wpf-convert-icon-png-c-sharp-property-bitmapsource
    public class IconToImageSourceConverter : ConverterBase
    {
        // ref: http://stackoverflow.com/questions/30990491/wpf-convert-icon-png-c-sharp-property-bitmapsource
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or any value that is not an Icon falls through to Binding.DoNothing.
            Icon icon = value as Icon;
            if (icon != null)
            {
                return ConverterHelper.ImageToImageSource(icon.ToBitmap());
            }
            // Binding.DoNothing leaves the target property at its current value instead of
            // clearing it.
            return Binding.DoNothing;
        }

        // ref: http://stackoverflow.com/questions/30990491/wpf-convert-icon-png-c-sharp-property-bitmapsource
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Writing back is not supported; DoNothing keeps the binding from updating the source.
            return System.Windows.Data.Binding.DoNothing;
        }

    }
}
