/*
 * Maps the vertical alignment enum to a fixed display label and back for WPF binding. The label
 * text is written once in each method, so both copies must stay identical for a selected label to
 * convert back to its enum value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MainUi.AlignMepCurve
{
    /// <summary>
    /// 竖直对齐方式显示转换器
    /// </summary>
    [ValueConversion(typeof(AlignVer), typeof(string))]
    public sealed class DispAlignVerticalAlignmentConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or a boxed value that is not this enum fails while unboxing, before any
            // label is chosen.
            return (AlignVer)value switch
            {
                AlignVer.TopBottom => "两端对齐(M)",
                AlignVer.Top => "顶部对齐(T)",
                AlignVer.Bottom => "底部对齐(B)",
                _ => throw new InvalidOperationException(nameof(DispAlignVerticalAlignmentConverter)),
            };
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each label is compared exactly and ordinally. Any other text, including the
            // horizontal converter's labels, ends in the exception below.
            var str = value.ToString();
            if (str.Equals("两端对齐(M)"))
            {
                return AlignVer.TopBottom;
            }

            if (str.Equals("顶部对齐(T)"))
            {
                return AlignVer.Top;
            }

            if (str.Equals("底部对齐(B)"))
            {
                return AlignVer.Bottom;
            }

            throw new InvalidOperationException(nameof(DispAlignVerticalAlignmentConverter));
        }
    }
}
