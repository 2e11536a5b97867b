/*
 * Turns a bound family name into the list of that family's symbol names, looking the family up
 * under the opening pipe type passed as the converter parameter. An empty, null or unknown name
 * yields a new empty list rather than null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Common;

namespace Detection
{
    /// <summary>
    /// 族名称 类型名称的转换器.
    /// </summary>
    [ValueConversion(typeof(string), typeof(IList<string>))]
    public class FamilyToSymbolsConverter : UiCommon.ConverterBase
    {
        /// <summary>
        /// 解决问题:
        /// <para>1.因对开类型选择不同，给类型列表绑定集合.</para>
        /// </summary>
        /// <param name="value">绑定数据源的值.</param>
        /// <param name="targetType">绑定目标属性的类型.</param>
        /// <param name="parameter">传递的参数.</param>
        /// <param name="culture">区域信息.</param>
        /// <returns>目标属性新值.</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a non-null OpeningPipeType; any other type throws at the cast
            // below.
            parameter.AssertNotNull("parameter");
            OpeningPipeType type = (OpeningPipeType)parameter;

            string familyName = value as string;

            IList<string> result = new List<string>();

            // 传入 Null ，需替换新的空集合
            if (string.IsNullOrEmpty(familyName))
            {
                return result;
            }

            OpeningFamily family = OpeningConfig.GetFamily(type, familyName);

            // A name not configured for this pipe type also gets the empty list.
            if (family == null)
            {
                return result;
            }

            result = OpeningConfig.GetSymbolNames(family);
            return result;
        }
    }
}
