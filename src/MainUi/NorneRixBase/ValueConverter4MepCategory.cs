/*
 * Two converters show MepCategory and MepFamily values as localized strings, using the language
 * read from RevitCommon.Workspace.App. They parse strings back through the matching utility
 * FromString methods.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MainUi.NorneRixBase
{
    /// <summary>
    /// 转换器：把管道类别转换成当前语言显示的字符串
    /// </summary>
    [ValueConversion(typeof(RevitCommon.MepCategory), typeof(string))]
    public class MepCategoryToStrConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is RevitCommon.MepCategory)
            {
                var val = (RevitCommon.MepCategory)value;
                return RevitCommon.MepCategoryUtils.ToString(val, RevitCommon.Workspace.App.Language);
            }
            // A null or non-MepCategory source shows the label for None instead of throwing,
            // unlike the casting converters beside it.
            return RevitCommon.MepCategoryUtils.ToString(RevitCommon.MepCategory.None, RevitCommon.Workspace.App.Language);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value?.ToString() passes null on to FromString for a null target value; what comes
            // back for unrecognized text is decided by FromString.
            return RevitCommon.MepCategoryUtils.FromString(value?.ToString());
        }
    }


    [ValueConversion(typeof(RevitCommon.MepFamily), typeof(string))]
    public sealed class MepFamilyToStrConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is RevitCommon.MepFamily)
            {
                var val = (RevitCommon.MepFamily)value;
                return RevitCommon.MepFamilyUtils.ToString(val, RevitCommon.Workspace.App.Language);
            }
            // Falls back to the Undefined family label for a null or non-MepFamily source.
            return RevitCommon.MepFamilyUtils.ToString(RevitCommon.MepFamily.Undefined, RevitCommon.Workspace.App.Language);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return RevitCommon.MepFamilyUtils.FromString(value?.ToString());
        }
    }
}
