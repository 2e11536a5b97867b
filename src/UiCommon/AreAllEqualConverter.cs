/*
 * Reports whether every bound value equals the first one, with the answer optionally negated
 * through the converter parameter.
 */
using Common;
using System;
using System.Windows.Data;

namespace UiCommon
{
    /// <summary>
    /// 判断多个object模型是否相同
    /// </summary>
    [ValueConversion(typeof(object[]), typeof(bool))]
    public class AreAllEqualConverter : MultiConverterBase
    {
#pragma warning disable 1591
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var returnValue = false;

            // Null or empty input returns false directly, skipping the inversion applied at the
            // end.
            if (values == null || values.Length == 0)
                return returnValue;

            try
            {
                returnValue = true;
                var testValue = values[0];
                // A single value has nothing to compare against, so it yields true.
                for (var i = 1; i < values.Length; i++)
                {
                    var next = values[i];
                    if (next != null)
                    {
                        if (next.Equals(testValue)) continue;
                        returnValue = false;
                        break;
                    }

                    // A null entry matches only a null first value: [null, null] stays true, while
                    // ["a", null] becomes false.
                    if (next == testValue)
                        continue;
                    returnValue = false;
                    break;
                }
            }
            catch (Exception)
            {

            }

            // When ConverterHelper.GetInvert reports true for the parameter, the answer is
            // negated.
            return ConverterHelper.GetInvert(parameter) ? !returnValue : returnValue;
        }
#pragma warning restore 1591
    }
}
