using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Detection
{
    /// <summary>
    /// 类型转换器.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(bool))]
    public class KindTypeToBoolConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// 转换.
        /// </summary>
        /// <param name="value">需要转换的值.</param>
        /// <param name="targetType">目标类型.</param>
        /// <param name="parameter">转换参数.</param>
        /// <param name="culture">区域信息.</param>
        /// <returns>转化后的类型.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a KindType; null or another type throws at this cast.
            KindType kindType = (KindType)value;

            return kindType == KindType.Filter;
        }

        /// <summary>
        /// 反转换.
        /// </summary>
        /// <param name="value">需要转换的值.</param>
        /// <param name="targetType">目标类型.</param>
        /// <param name="parameter">转换参数.</param>
        /// <param name="culture">区域信息.</param>
        /// <returns>转化后的类型.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool flag = (bool)value;
            // Unchecked maps to the default KindType value, not to the previous value, so the
            // conversion is not exact for kinds other than Filter.
            return flag ? KindType.Filter : default(KindType);
        }

        /// <summary>
        /// One shared instance is handed to every XAML use; the converter holds no state, so
        /// sharing it is harmless.
        /// </summary>
        private static KindTypeToBoolConverter converter;

        /// <summary>
        /// Provides the value.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>IValueConverter.</returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (converter == null)
            {
                converter = new KindTypeToBoolConverter();
            }

            return converter;
        }
    }
}
