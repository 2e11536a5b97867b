namespace UiCommon
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>Converter for converting int values to and from <see cref="Visibility"/>.</summary>
    [ValueConversion(typeof(int), typeof(Visibility))]
    public class IntToVisibleConverter : ConverterBase
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The helper decides which numbers are visible and how the parameter applies.
            return ConverterHelper.IntToVisible(value, targetType, parameter);
        }
    }
}
