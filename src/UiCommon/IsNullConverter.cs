/*
 * Returns true for a null binding value, or the opposite when the parameter asks for inversion.
 */
namespace UiCommon
{
    using System;
    using System.Globalization;

    /// <summary>
    ///  is null converter.
    /// </summary>
    /// <seealso cref="ConverterBase"/>
    [System.Windows.Data.ValueConversion(typeof(object), typeof(bool))]
    public class IsNullConverter : ConverterBase
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a real null counts, so an empty string or DependencyProperty.UnsetValue gives
            // false.
            return ConverterHelper.GetInvert(parameter) ? value != null : value == null;
        }
    }
}
