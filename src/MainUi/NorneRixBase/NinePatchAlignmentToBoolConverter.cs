/*
 * Lets several bool-valued controls share one NinePatchWpfAlignment source. Each control passes
 * its own alignment as ConverterParameter. Convert reports whether the bound value equals that
 * parameter, and ConvertBack writes the parameter back when the control's bool becomes true.
 */
using Autodesk.Revit.ApplicationServices;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MainUi.NorneRixBase
{
    [ValueConversion(typeof(NinePatchWpfAlignment), typeof(bool))]
    public sealed class NinePatchAlignmentToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var v = (NinePatchWpfAlignment)value;
            // parameter must be a boxed NinePatchWpfAlignment, and a plain string parameter from
            // XAML would make this cast throw; the == below compares both axes through Equals.
            var p = (NinePatchWpfAlignment)parameter;
            if (v == p)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A false value also returns Center rather than leaving the source alone, so the
            // source is set to Center whenever a bound control turns off. A parameter of another
            // type gives Center too.
            if (value is bool flag && flag == true)
            {
                if (parameter is NinePatchWpfAlignment)
                {
                    return parameter;
                }
                else
                {
                    return NinePatchWpfAlignment.Center;
                }
            }
            return NinePatchWpfAlignment.Center;
        }
    }
}
