/*
 * A one-way WPF binding converter: a MepCategory yields true for Duct and Pipe and false for every
 * other category value. Binding back is rejected with NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MainUi.NorneRixBase
{
    /// <summary>
    /// 转换器：风管和管道类别返回 true，其它类别返回 false
    /// </summary>
    [ValueConversion(typeof(RevitCommon.MepCategory), typeof(bool))]
    public class FromMepCategoryToMepSystemEnabledBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The direct cast assumes the bound source is always a MepCategory, so a null or
            // another type throws here instead of producing false.
            var mepCategory = (RevitCommon.MepCategory)value;
            if (mepCategory == RevitCommon.MepCategory.Duct ||
                mepCategory == RevitCommon.MepCategory.Pipe)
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
            throw new NotSupportedException(nameof(FromMepCategoryToMepSystemEnabledBoolConverter) + " 转换器不支持反向转换");
        }
    }
}
