// Runtime stand-in of WPF's System.Windows.Data.IValueConverter (PresentationFramework) under Mono, not used at compile time:
// the add-in's converters implement it, so they must load for a test to call them.
using System.Globalization;

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
