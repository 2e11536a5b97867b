/*
 * Reports whether a bound value is a string with at least one character, optionally inverted by
 * the parameter.
 */
namespace UiCommon
{
    using System;
    using System.Globalization;

    /// <summary>Checks against empty strings, uses <see cref="string.IsNullOrEmpty"/>.</summary>
    [System.Windows.Data.ValueConversion(typeof(string), typeof(bool))]
    public class IsNonEmptyStringConverter : ConverterBase
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as cast turns any value that is not a string into null, so 5 gives false, the
            // same result as an empty string.
            string @string = value as string;
            return ConverterHelper.GetInvert(parameter) ? string.IsNullOrEmpty(@string) : !string.IsNullOrEmpty(@string);
        }
    }
}
