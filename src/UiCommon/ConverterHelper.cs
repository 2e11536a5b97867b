using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UiCommon
{
    /// <summary>
    /// 转换器共用的方法。ConverterParameter 可以是 bool（true 表示取反），或由逗号、分号、竖线、空格分隔的
    /// 若干项（不分大小写）："Invert"（或 "Not"、"!"）表示取反；"Hidden"、"Collapsed" 指定不可见时的状态；
    /// 一个整数供 IntGreaterThanToVisible 作为下限。例："Invert,Hidden"。
    /// </summary>
    public static class ConverterHelper
    {
        private static readonly char[] separators = { ',', ';', '|', ' ' };

        private static string[] getTokens( object parameter )
        {
            var text = parameter as string;
            if( string.IsNullOrEmpty( text ) )
            {
                return new string[ 0 ];
            }

            return text.Split( separators, StringSplitOptions.RemoveEmptyEntries );
        }

        private static bool hasToken( object parameter, params string[] names )
        {
            return getTokens( parameter ).Any( x => names.Any( n => string.Equals( x, n, StringComparison.OrdinalIgnoreCase ) ) );
        }

        /// <summary>
        /// 参数是否要求把结果取反。
        /// </summary>
        public static bool GetInvert( object parameter )
        {
            if( parameter is bool )
            {
                return ( bool )parameter;
            }

            return hasToken( parameter, "Invert", "Not", "!" );
        }

        /// <summary>
        /// condition 为 true 时为 Visible，否则按参数为 Hidden 或 Collapsed；参数未指定时，
        /// collapsedByDefault 为 true 则为 Collapsed，否则为 Hidden。condition 应已按参数取反。
        /// </summary>
        public static Visibility GetConditionalVisibility( bool condition, object parameter, bool collapsedByDefault )
        {
            if( condition )
            {
                return Visibility.Visible;
            }

            if( hasToken( parameter, "Hidden" ) )
            {
                return Visibility.Hidden;
            }

            if( hasToken( parameter, "Collapsed" ) )
            {
                return Visibility.Collapsed;
            }

            return collapsedByDefault ? Visibility.Collapsed : Visibility.Hidden;
        }

        /// <summary>
        /// 把绑定值读为整数；不是数值（含 null）时返回 false。
        /// </summary>
        private static bool tryGetInteger( object value, out long result )
        {
            result = 0;
            if( value == null || value is bool )
            {
                return false;
            }

            try
            {
                result = System.Convert.ToInt64( value, CultureInfo.InvariantCulture );
                return true;
            }
            catch( Exception ex ) when( ex is FormatException || ex is InvalidCastException || ex is OverflowException )
            {
                return false;
            }
        }

        /// <summary>
        /// 非 0 为 true，0 为 false；参数可要求取反。不是数值时为 UnsetValue。
        /// </summary>
        public static object IntToBool( object value, Type targetType, object parameter )
        {
            if( !tryGetInteger( value, out long number ) )
            {
                return DependencyProperty.UnsetValue;
            }

            return ( number != 0 ) ^ GetInvert( parameter );
        }

        /// <summary>
        /// 非 0 为 Visible，0 为 Collapsed（参数可指定 Hidden）；参数可要求取反。不是数值时为 UnsetValue。
        /// </summary>
        public static object IntToVisible( object value, Type targetType, object parameter )
        {
            if( !tryGetInteger( value, out long number ) )
            {
                return DependencyProperty.UnsetValue;
            }

            return GetConditionalVisibility( ( number != 0 ) ^ GetInvert( parameter ), parameter, true );
        }

        /// <summary>
        /// 值不小于参数中的整数（下限，含；未给出时为 1，即大于 0）时为 Visible，否则为 Collapsed（参数可指定
        /// Hidden）；参数可要求取反。不是数值时为 UnsetValue。
        /// </summary>
        public static object IntGreaterThanToVisible( object value, Type targetType, object parameter )
        {
            if( !tryGetInteger( value, out long number ) )
            {
                return DependencyProperty.UnsetValue;
            }

            long minimum = 1;
            if( parameter is int )
            {
                minimum = ( int )parameter;
            }
            else
            {
                foreach( var token in getTokens( parameter ) )
                {
                    if( long.TryParse( token, NumberStyles.Integer, CultureInfo.InvariantCulture, out long parsed ) )
                    {
                        minimum = parsed;
                        break;
                    }
                }
            }

            return GetConditionalVisibility( ( number >= minimum ) ^ GetInvert( parameter ), parameter, true );
        }

        /// <summary>
        /// bool 取反；不是 bool（含 null）时为 UnsetValue，绑定不更新。
        /// </summary>
        public static object InvertBool( object value, Type targetType, object parameter )
        {
            if( value is bool )
            {
                return !( bool )value;
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// 把 GDI+ 图像转为 WPF 图像源（经 PNG 编码，保留透明）；image 为 null 时返回 null。
        /// 返回的图像已冻结，可跨线程使用。
        /// </summary>
        public static ImageSource ImageToImageSource( System.Drawing.Image image )
        {
            if( image == null )
            {
                return null;
            }

            var stream = new MemoryStream();
            image.Save( stream, ImageFormat.Png );
            stream.Position = 0;

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad reads the whole stream now, so the stream is not needed afterwards.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = stream;
            bitmap.EndInit();
            bitmap.Freeze();
            stream.Dispose();
            return bitmap;
        }
    }
}
