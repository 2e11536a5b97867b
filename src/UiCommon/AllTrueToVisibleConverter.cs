/*
 * Builds a Visibility from several bound values by running IsAllTrueConverter over them and
 * handing its boolean result, with the same parameter, to
 * ConverterHelper.GetConditionalVisibility.
 */
using Common;
using System;
using System.Windows;
using System.Windows.Data;

namespace UiCommon
{
    /// <summary>
    /// 可通过参数传换器，全为true返回Visibility.Visible, 否则返回Visibility.Hidden 或者Visibility.Collapsed
    /// </summary>
    [ValueConversion(typeof(bool[]), typeof(Visibility))]
    public class AllTrueToVisibleConverter : MultiConverterBase
    {
#pragma warning disable 1591
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws if IsAllTrueConverter returns anything other than a bool.
            return ConverterHelper.GetConditionalVisibility((bool)new IsAllTrueConverter().Convert(values, typeof(bool), parameter, culture), parameter, true);
        }
#pragma warning restore 1591
    }
}
