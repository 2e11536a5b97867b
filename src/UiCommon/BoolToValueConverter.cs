/*
 * Yields the converter parameter when the bound value is true, or false when IsReversed is set,
 * and leaves the target unset otherwise. ConvertBack reports whether the value equals the
 * parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace UiCommon
{
    [ValueConversion( typeof( bool ), typeof( object ) )]
    public class BoolToValueConverter : ConverterBase
    {
        public BoolToValueConverter()
        {
        }

        public BoolToValueConverter( bool isReversed )
        {
            this.IsReversed = isReversed;
        }

        [ConstructorArgument( "isReversed" )]
        public bool IsReversed { get; set; }

        public override object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var booleanValue = ( value != null ) && System.Convert.ToBoolean( value, System.Globalization.CultureInfo.InvariantCulture );
            // XOR with IsReversed flips the test: a value of true with IsReversed true gives
            // false, so UnsetValue is returned.
            booleanValue ^= this.IsReversed;

            if( !booleanValue )
            {
                return DependencyProperty.UnsetValue;
            }

            return parameter;
        }

        public override object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // Returns a boxed bool; with IsReversed, a value equal to the parameter maps back to
            // false.
            return object.Equals( value, parameter ) ^ this.IsReversed;
        }
    }
}
