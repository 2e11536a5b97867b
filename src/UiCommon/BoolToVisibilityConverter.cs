/*
 * Maps a boolean to Visibility and back. IsReversed flips the sense, UseHidden picks Hidden
 * instead of Collapsed for the false case, and a null value counts as false.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace UiCommon
{
    [ValueConversion( typeof( bool ), typeof( Visibility ) )]
    public class BoolToVisibilityConverter : ConverterBase
    {
        public BoolToVisibilityConverter()
        {
        }

        public BoolToVisibilityConverter( bool isReversed, bool useHidden )
        {
            this.IsReversed = isReversed;
            this.UseHidden = useHidden;
        }

        [ConstructorArgument( "isReversed" )]
        public bool IsReversed { get; set; }

        [ConstructorArgument( "useHidden" )]
        public bool UseHidden { get; set; }

        public override object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            // Convert.ToBoolean with the invariant culture also accepts strings such as "True",
            // and numbers, where any nonzero value is true.
            var booleanValue = ( value != null ) && System.Convert.ToBoolean( value, System.Globalization.CultureInfo.InvariantCulture );
            booleanValue ^= this.IsReversed;

            if( booleanValue )
            {
                return Visibility.Visible;
            }

            // Hidden keeps the element's layout space, while Collapsed gives it up.
            return this.UseHidden ? Visibility.Hidden : Visibility.Collapsed;
        }

        public override object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            if( !( value is Visibility ) )
            {
                return DependencyProperty.UnsetValue;
            }

            var visibility = ( Visibility )value;

            // Hidden and Collapsed both read back as false, so UseHidden plays no part here; with
            // IsReversed, Visible becomes false.
            var booleanValue = visibility == Visibility.Visible;
            booleanValue ^= this.IsReversed;

            return booleanValue;
        }
    }
}
