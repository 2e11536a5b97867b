/*
 * Maps the two InsulationUsage values to fixed Chinese display labels and parses those labels
 * back, so a two-way binding can both show and edit the setting. Convert and ConvertBack must use
 * identical label strings, or a round trip ends in the exception.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MainUi.NorneRixBase
{
    [ValueConversion(typeof(RevitCommon.InsulationUsage), typeof(DependencyProperty))]
    public sealed class InsulationUsageToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((RevitCommon.InsulationUsage)value)
            {
                case (RevitCommon.InsulationUsage.WithInsulation):
                    return "含保温厚";
                case (RevitCommon.InsulationUsage.WithoutInsulation):
                   return "不含保温厚";
            }
            // Any other enum value, including an undefined number cast to InsulationUsage, reaches
            // this throw instead of returning a blank label.
            throw new InvalidOperationException(nameof(InsulationUsageToStringConverter));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value.ToString() throws on a null target value; the comparisons below are exact
            // ordinal matches, so a label with extra spaces falls through to the exception.
            var tx =  value.ToString();
            if (tx.Equals("含保温厚"))
            {
                return RevitCommon.InsulationUsage.WithInsulation;
            }else if (tx.Equals("不含保温厚"))
            {
                return RevitCommon.InsulationUsage.WithoutInsulation;
            }
            throw new InvalidOperationException(nameof(InsulationUsageToStringConverter));
        }
    }
}
