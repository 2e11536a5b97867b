// Runtime stand-in of WPF's System.Windows.Data.IMultiValueConverter (PresentationFramework) under Mono, not used at compile time: the converter interface that the project's converters implement; nothing binds.
using System.Globalization;

namespace System.Windows.Data
{
    public interface IMultiValueConverter
    {
        object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
    }
}
