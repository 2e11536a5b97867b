using System;
using System.Globalization;
using System.Windows.Data;
using RevitCommon;


namespace MainUi.GuiCommon
{
    /// <summary>
    /// Rad To Deg Converter
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public sealed class RadToDegConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Radians from the model become degrees for display.
            return System.Convert.ToDouble(value).RadToDeg();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Numbers and parsable strings turn back into radians; anything else leaves the model's
            // value as it was.
            if (value is double || value is int || value is float || value is short)
            {
                return System.Convert.ToDouble(value).DegToRad();
            }
            // Parsing uses the current thread culture, not the culture argument.
            if (value is string && double.TryParse((string)value, out var result))
            {
                return result.DegToRad();
            }
            return Binding.DoNothing;
        }
    }


    /// <summary>
    /// Foot to mm Converter
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class FootToMmConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Feet from the model are shown as millimetres.
            return System.Convert.ToDouble(value).UnitFtToMm();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Unreadable input and any exception both leave the model's length as it was.
                if (value is double || value is int || value is float || value is short)
                {
                    return System.Convert.ToDouble(value).UnitMmToFt();
                }
                if (value is string && double.TryParse((string)value, out var v))
                {
                    return v.UnitMmToFt();
                }
                return Binding.DoNothing;
            }
            catch (Exception)
            {

                return Binding.DoNothing;
            }

        }
    }

}
