/*
 * Maps an int binding value to a bool, with all the logic in ConverterHelper.IntToBool.
 */
namespace UiCommon
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>Converter for converting int values to boolean.</summary>
    [ValueConversion(typeof(int), typeof(bool))]
    public class IntToBoolConverter : ConverterBase
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Value, target type and parameter are passed through unchanged; ConvertBack is not
            // overridden here.
            return ConverterHelper.IntToBool(value, targetType, parameter);
        }
    }
}
