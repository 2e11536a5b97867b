/*
 * Turns a string or Uri into a fully loaded BitmapImage that can be bound as an image source. Any
 * other value yields UnsetValue, and ConvertBack keeps the base class default.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace UiCommon
{
    [ValueConversion( typeof( Uri ), typeof( BitmapImage ) )]
    [ValueConversion( typeof( string ), typeof( BitmapImage ) )]
    public class BitmapImageConverter : ConverterBase
    {
        public override object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            if( value is string )
            {
                // RelativeOrAbsolute accepts both relative paths and full URIs; a malformed string
                // makes the Uri constructor throw.
                return this.CreateBitmapImage( new Uri( ( string )value, UriKind.RelativeOrAbsolute ) );
            }
            else if( value is Uri )
            {
                return this.CreateBitmapImage( ( Uri )value );
            }

            return DependencyProperty.UnsetValue;
        }

        private BitmapImage CreateBitmapImage( Uri uri )
        {
            var result = new BitmapImage();
            result.BeginInit();
            // With OnLoad the image is cached when it loads, so the source file is not kept open
            // afterwards.
            result.CacheOption = BitmapCacheOption.OnLoad;
            result.UriSource = uri;
            result.EndInit();
            return result;
        }
    }
}
