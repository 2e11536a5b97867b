namespace UiCommon
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>Converter for converting int values to and from <see cref="Visibility"/> with an inclusive minimum value.</summary>
    [ValueConversion(typeof(int), typeof(Visibility))]
    public class IntGreaterThanToVisibleConverter : ConverterBase
    {
        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter holds the inclusive minimum, and the helper decides visibility.
            return ConverterHelper.IntGreaterThanToVisible(value, targetType, parameter);
        }
    }
}
