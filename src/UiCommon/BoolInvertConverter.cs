/*
 * Negates a boolean in both directions by passing every call to ConverterHelper.InvertBool, so
 * Convert and ConvertBack share one inversion.
 */
using System;
using System.Windows.Data;

namespace UiCommon
{
    [ValueConversion( typeof( bool ), typeof( bool ) )]
    public class BoolInvertConverter : ConverterBase
    {
        public override object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            return ConverterHelper.InvertBool( value, targetType, parameter );
        }

        public override object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            return ConverterHelper.InvertBool( value, targetType, parameter );
        }
    }
}
