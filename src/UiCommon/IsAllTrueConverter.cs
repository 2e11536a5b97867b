/*
 * Folds the values of a multi-binding into one bool that is true only when every value is the
 * boolean true. The parameter can invert the final answer.
 */
namespace UiCommon
{
    using System;
    using System.Globalization;

    /// <summary>Converts an array of boolean values to a single boolean value whether all are true.</summary>
    [System.Windows.Data.ValueConversion(typeof(bool[]), typeof(bool))]
    public class IsAllTrueConverter : MultiConverterBase
    {
        /// <inheritdoc />
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or empty values array stays false before any inversion, so with inversion it
            // yields true.
            bool result = false;

            if (null != values && 0 != values.Length)
            {
                result = true;

                foreach (object value in values)
                {
                    // Any value that is not a bool, such as null or UnsetValue, counts as false;
                    // {true, "x"} gives false.
                    bool val = false;
                    if (value is bool)
                        val = (bool)value;

                    if (false == val)
                    {
                        result = false;
                        // The first false already settles the result, so the remaining values are
                        // skipped.
                        break;
                    }
                }
            }

            // Inversion applies after the loop, to the combined result.
            return ConverterHelper.GetInvert(parameter) ? !result : result;
        }
    }
}
