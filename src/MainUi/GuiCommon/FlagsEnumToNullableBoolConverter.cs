/*
 * Value converter that maps one bit of an int-backed flags enum to a bool for a binding and
 * toggles that bit on the way back, keeping the last converted value in Target between calls.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MainUi.GuiCommon
{
    [ValueConversion(typeof(Enum), typeof(bool?))]
    [Obsolete]
    public class FlagsEnumToNullableBoolConverter : IValueConverter
    {
        private int Target { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumParam = (int)parameter;
            Target = (int)value;
            return (enumParam & Target) != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack flips the parameter's bit whatever the incoming value is, and relies on
            // an earlier Convert having stored Target; e.g. Target 5 with parameter 4 gives 1,
            // which is parsed into the target enum.
            Target = Target ^ (int)parameter;
            return Enum.Parse(targetType, Target.ToString());
        }
    }
}
