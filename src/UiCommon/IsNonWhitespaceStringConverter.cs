/*
 * Reports whether a bound value is a string containing something other than whitespace, optionally
 * inverted.
 */
namespace UiCommon
{
    using System;
    using System.Globalization;

    /// <summary>Checks against empty spaces, uses <see cref="string.IsNullOrWhiteSpace(string)"/>.</summary>
    [System.Windows.Data.ValueConversion(typeof(string), typeof(bool))]
    public class IsNonWhitespaceStringConverter : ConverterBase
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string becomes null and is treated as blank. Likewise "   "
            // gives false, or true when inverted.
            string @string = value as string;
            return ConverterHelper.GetInvert(parameter) ? string.IsNullOrWhiteSpace(@string) : !string.IsNullOrWhiteSpace(@string);
        }
    }
}
