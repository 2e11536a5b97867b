using Common;
using System;
using System.Windows;
using System.Windows.Data;

namespace UiCommon
{
    /// <summary>
    /// Converter that returns Visibility.Visible if any of the input is true, otherwise hidden or collapsed
    /// 可通过参数传换器，任意一个为true返回Visibility.Visible, 否则返回Visibility.Hidden 或者Visibility.Collapsed
    /// </summary>
    [ValueConversion(typeof(bool[]), typeof(Visibility))]
    public class AnyTrueToVisibleConverter : MultiConverterBase
    {
#pragma warning disable 1591
        public override object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Visible when at least one value is true. The cast requires IsAnyTrueConverter to
            // return a bool, and the parameter also reaches GetConditionalVisibility.
            return ConverterHelper.GetConditionalVisibility(
                (bool)new IsAnyTrueConverter().Convert(values, typeof(bool), parameter, culture)
                ,parameter, true);
        }
#pragma warning restore 1591
    }
}
