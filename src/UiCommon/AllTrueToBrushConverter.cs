/*
 * Returns a brush only when every bound value is boolean true; otherwise it returns
 * DependencyProperty.UnsetValue so the binding falls back to its own fallback handling.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace UiCommon
{
    /// <summary>
    /// 通过可通过参数传换器，仅当给出的输入为true的时候返回上色的画刷
    /// </summary>
    [ValueConversion(typeof(bool[]),typeof(Brush))]
    public class AllTrueToBrushConverter : MultiConverterBase
    {
#pragma warning disable 1591
        // No documentation needed.
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length == 0)
                return DependencyProperty.UnsetValue;

            // Any value that is not a bool, including null, counts as false, so a single such
            // input stops the loop and yields UnsetValue.
            foreach (object value in values)
            {
                bool v = false;
                if (value is bool)
                {
                    v = (bool)value;
                }

                if (v == false)
                    return DependencyProperty.UnsetValue;
            }

            BrushConverter bc = new BrushConverter();

            // The parameter is parsed as brush text, for example "Red" or "#FF00FF00"; a parameter
            // that is not a string becomes null through the as cast.
            System.Windows.Media.Brush sb = (Brush)bc.ConvertFromString(parameter as string);

            return sb;
        }
#pragma warning restore 1591
    }
}
