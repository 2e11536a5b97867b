/*
 * Folds the values of a multi-binding into one bool that is true when at least one value is the
 * boolean true. The parameter can invert the result.
 */
namespace UiCommon
{
    using System;
    using System.Globalization;

    /// <summary>Converts an array of boolean values to a single boolean value whether any is true.</summary>
    [System.Windows.Data.ValueConversion(typeof(bool[]), typeof(bool))]
    public class IsAnyTrueConverter : MultiConverterBase
    {
        /// <inheritdoc />
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or empty input stays false before any inversion.
            bool result = false;

            if (null != values && 0 != values.Length)
            {
                foreach (object value in values)
                {
                    // Values that are not bools are ignored rather than failing; {null, false,
                    // true} gives true.
                    if (value is bool && (bool)value)
                    {
                        result = true;
                        break;
                    }
                }
            }

            // The result is negated when GetInvert(parameter) returns true.
            return ConverterHelper.GetInvert(parameter) ? !result : result;
        }
    }
}
