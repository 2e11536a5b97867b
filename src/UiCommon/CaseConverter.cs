/*
 * Changes the letter case of a string in both directions. Convert applies TargetCasing and
 * ConvertBack applies SourceCasing, so the two directions can differ, and the write-only Casing
 * property sets both at once. Non-string values, and casings outside the three handled cases, give
 * UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace UiCommon
{
    [ValueConversion( typeof( string ), typeof( string ) )]
    public class CaseConverter : ConverterBase
    {
        public CaseConverter()
        {
        }

        public CaseConverter( CharacterCasing casing )
        {
            this.Casing = casing;
        }

        /// <summary>
        /// For example, Normal source casing with Upper target casing shows "abc" as "ABC" but
        /// writes edits back exactly as typed.
        /// </summary>
        public CaseConverter( CharacterCasing sourceCasing, CharacterCasing targetCasing )
        {
            this.SourceCasing = sourceCasing;
            this.TargetCasing = targetCasing;
        }


        [ConstructorArgument( "sourceCasing" )]
        public CharacterCasing SourceCasing { get; set; }

        [ConstructorArgument( "targetCasing" )]
        public CharacterCasing TargetCasing { get; set; }

        /// <summary>
        /// This property has a setter only, and XAML maps the single-argument constructor through
        /// its name; to read the value, read SourceCasing or TargetCasing.
        /// </summary>
        [ConstructorArgument( "casing" )]
        public CharacterCasing Casing
        {
            set
            {
                this.SourceCasing = value;
                this.TargetCasing = value;
            }
        }

        public override object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var stringValue = value as string;
            if( stringValue != null )
            {
                // Casing is culture-sensitive, so under a Turkish culture "I" lowers to a dotless
                // ı; a null culture falls back to the current culture.
                culture = culture ?? System.Globalization.CultureInfo.CurrentCulture;
                switch( this.TargetCasing )
                {
                    case CharacterCasing.Lower:
                        return stringValue.ToLower( culture );
                    case CharacterCasing.Upper:
                        return stringValue.ToUpper( culture );
                    case CharacterCasing.Normal:
                        return stringValue;
                }
            }

            return DependencyProperty.UnsetValue;
        }

        public override object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            var stringValue = value as string;
            if( stringValue != null )
            {
                culture = culture ?? System.Globalization.CultureInfo.CurrentCulture;
                // Mirrors Convert but uses SourceCasing, giving back the form the source expects.
                switch( this.SourceCasing )
                {
                    case CharacterCasing.Lower:
                        return stringValue.ToLower( culture );
                    case CharacterCasing.Upper:
                        return stringValue.ToUpper( culture );
                    case CharacterCasing.Normal:
                        return stringValue;
                }
            }

            return DependencyProperty.UnsetValue;
        }
    }
}
