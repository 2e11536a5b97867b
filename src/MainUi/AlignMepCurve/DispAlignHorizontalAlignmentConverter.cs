/*
 * Maps the horizontal alignment enum to a fixed display label and back again for WPF binding.
 * Convert and ConvertBack hold the same three labels, so a label edited in one method must be
 * edited in the other, or values will no longer round-trip.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MainUi.AlignMepCurve
{
    /// <summary>
    /// 水平对齐方式显示转换器
    /// </summary>
    [ValueConversion(typeof(AlignHor), typeof(string))]
    public sealed class DispAlignHorizontalAlignmentConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing means a null value throws NullReferenceException and a boxed value of
            // another type throws InvalidCastException, before the switch runs.
            return (AlignHor)value switch
            {
                AlignHor.Center => "中心对齐(M)",
                AlignHor.Top => "顶边对齐(T)",
                AlignHor.Bottom => "底边对齐(B)",
                _ => throw new InvalidOperationException(nameof(DispAlignHorizontalAlignmentConverter)),
            };
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matching is exact and ordinal, so text with extra spaces or different brackets falls
            // through to the exception. A null value fails here.
            var str = value.ToString();
            if (str.Equals("中心对齐(M)"))
            {
                return AlignHor.Center;
            }

            if (str.Equals("顶边对齐(T)"))
            {
                return AlignHor.Top;
            }

            if (str.Equals("底边对齐(B)"))
            {
                return AlignHor.Bottom;
            }

            throw new InvalidOperationException(nameof(DispAlignHorizontalAlignmentConverter));
        }
    }
}
