/*
 * A value type holding one of nine anchor positions, built from a WPF horizontal and vertical
 * alignment; the constructor folds Stretch into Center. Nine cached instances are exposed as
 * static properties and listed row by row in AllValues. GenItems turns that list into display
 * strings through ConverToString, and ConvertFromString parses such strings back by looking for
 * direction characters. Only simplified Chinese is handled, and any other language throws.
 * Equality compares both axes, and the bool converter's == relies on it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace MainUi.NorneRixBase
{
    public struct NinePatchWpfAlignment
    {
        #region Private Fields

        /// <summary>
        /// Every cached instance goes through the constructor, so none of the nine holds a Stretch
        /// axis.
        /// </summary>
        private static readonly NinePatchWpfAlignment center = new NinePatchWpfAlignment(HorizontalAlignment.Center, VerticalAlignment.Center);

        private static readonly NinePatchWpfAlignment left = new NinePatchWpfAlignment(HorizontalAlignment.Left, VerticalAlignment.Center);

        private static readonly NinePatchWpfAlignment right = new NinePatchWpfAlignment(HorizontalAlignment.Right, VerticalAlignment.Center);

        private static readonly NinePatchWpfAlignment top = new NinePatchWpfAlignment(HorizontalAlignment.Center, VerticalAlignment.Top);

        private static readonly NinePatchWpfAlignment topLeft = new NinePatchWpfAlignment(HorizontalAlignment.Left, VerticalAlignment.Top);

        private static readonly NinePatchWpfAlignment topRight = new NinePatchWpfAlignment(HorizontalAlignment.Right, VerticalAlignment.Top);

        private static readonly NinePatchWpfAlignment bottom = new NinePatchWpfAlignment(HorizontalAlignment.Center, VerticalAlignment.Bottom);

        private static readonly NinePatchWpfAlignment bottomLeft = new NinePatchWpfAlignment(HorizontalAlignment.Left, VerticalAlignment.Bottom);

        private static readonly NinePatchWpfAlignment bottomRight = new NinePatchWpfAlignment(HorizontalAlignment.Right, VerticalAlignment.Bottom);

        /// <summary>
        /// Static field initializers run in declaration order, so this list must stay below the
        /// nine fields it reads through the properties; placed earlier, it would collect default
        /// structs. Order is row by row from the top left: index 0 is TopLeft, 4 is Center and 8 is
        /// BottomRight.
        /// </summary>
        private static readonly ReadOnlyCollection<NinePatchWpfAlignment> allValues = (new List<NinePatchWpfAlignment>()

        {

            TopLeft,
            Top,
            TopRight,
            Left,
            Center,
            Right,
            BottomLeft,
            Bottom,
            BottomRight

        }).AsReadOnly();

        #endregion

        /// <summary>
        /// 初始化一个WPF九宫格对齐结构
        /// </summary>
        public NinePatchWpfAlignment(HorizontalAlignment horizontal, VerticalAlignment vertical)
        {
            // 对于水平和垂直，如果是拉伸，则修改为居中，只保留方位的九象限
            this.Horizontal = horizontal != HorizontalAlignment.Stretch ? horizontal : HorizontalAlignment.Center;
            this.Vertical = vertical != VerticalAlignment.Stretch ? vertical : VerticalAlignment.Center;
        }
        /// <summary>
        /// 水平对齐方式
        /// </summary>
        public HorizontalAlignment Horizontal { get; internal set; }
        /// <summary>
        /// 垂直对齐方式
        /// </summary>
        public VerticalAlignment Vertical { get; internal set; }
        /// <inheritdoc />
        public override string ToString()
        {
            // A language-independent diagnostic form, separate from the localized ToString(lang)
            // used for display.
            return "Horizontal:" + Horizontal.ToString()
                + "," + "Vertical:" + Vertical.ToString();
        }
        /// <summary>
        /// 返回指定语言的显示字符串
        /// </summary>
        public string ToString(Autodesk.Revit.ApplicationServices.LanguageType lang)
        {
            // Throws NotImplementedException for any language other than simplified Chinese.
            return ConverToString(this, lang);
        }
        internal static ReadOnlyCollection<string> GenItems(Autodesk.Revit.ApplicationServices.LanguageType lang)
        {
            // The fixed size of 9 matches AllValues, so label i in the result always belongs to
            // AllValues[i] and a selected index maps back to a value by position.
            var values = new string[9];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = AllValues[i].ToString(lang);
            }
            return new ReadOnlyCollection<string>(values);
        }
        /// <summary>
        /// 中间值
        /// </summary>
        public static NinePatchWpfAlignment Center => center;
        /// <summary>
        /// 左侧中间值
        /// </summary>
        public static NinePatchWpfAlignment Left => left;
        /// <summary>
        /// 右侧中间值
        /// </summary>
        public static NinePatchWpfAlignment Right => right;
        /// <summary>
        /// 顶部中间值
        /// </summary>
        public static NinePatchWpfAlignment Top => top;
        /// <summary>
        /// 左顶部值
        /// </summary>
        public static NinePatchWpfAlignment TopLeft => topLeft;
        /// <summary>
        /// 右顶部值
        /// </summary>
        public static NinePatchWpfAlignment TopRight => topRight;
        /// <summary>
        /// 底部中间值
        /// </summary>
        public static NinePatchWpfAlignment Bottom => bottom;
        /// <summary>
        /// 左底部值
        /// </summary>
        public static NinePatchWpfAlignment BottomLeft => bottomLeft;
        /// <summary>
        /// 右底部值
        /// </summary>
        public static NinePatchWpfAlignment BottomRight => bottomRight;
        /// <summary>
        /// 所有值
        /// </summary>
        internal static ReadOnlyCollection<NinePatchWpfAlignment> AllValues => allValues;
        /// <summary>
        /// Builds the label as the horizontal character followed by the vertical one. For example,
        /// TopLeft gives "左上" and Right gives "右". Center adds nothing on either axis, so the empty
        /// builder becomes "中心".
        /// </summary>
        internal static string ConverToString(NinePatchWpfAlignment value, Autodesk.Revit.ApplicationServices.LanguageType lang)
        {
            if (lang == Autodesk.Revit.ApplicationServices.LanguageType.Chinese_Simplified)
            {
                var sb = new StringBuilder();
                switch (value.Horizontal)
                {
                    case HorizontalAlignment.Left:
                        sb.Append("左");
                        break;
                    case HorizontalAlignment.Right:
                        sb.Append("右");
                        break;
                    case HorizontalAlignment.Center:
                        break;
                    default:
                        // Stretch can only reach this point if the internal setters were used
                        // after construction, since the constructor replaces it with Center.
                        throw new ArgumentException(nameof(NinePatchWpfAlignment) + " 不支持的数据源值: " + value.Horizontal.ToString(), nameof(Horizontal));
                }
                switch (value.Vertical)
                {
                    case VerticalAlignment.Top:
                        sb.Append("上");
                        break;
                    case VerticalAlignment.Bottom:
                        sb.Append("下");
                        break;
                    case VerticalAlignment.Center:
                        break;
                    default:
                        throw new ArgumentException(nameof(NinePatchWpfAlignment) + " 不支持的数据源值: " + value.Vertical.ToString(), nameof(Vertical));
                }
                if (sb.Length <= 0)
                {
                    return "中心";
                }
                return sb.ToString();
            }
            throw new NotImplementedException(nameof(NinePatchWpfAlignment) + " 暂不支持其它语言: " + lang.ToString());
        }
        /// <summary>
        /// Parsing uses a substring search, not an exact match. Text containing 左 or 右 sets the
        /// horizontal axis, with 左 checked first, and 上 is checked before 下 for the vertical axis.
        /// Text with none of these, such as "中心", gives Center. This makes it the inverse of
        /// ConverToString for all nine labels, and a null value throws on Contains.
        /// </summary>
        internal static NinePatchWpfAlignment ConvertFromString(string value, Autodesk.Revit.ApplicationServices.LanguageType lang)
        {
            var hAlignment = HorizontalAlignment.Center;
            var vAlignment = VerticalAlignment.Center;
            if (lang == Autodesk.Revit.ApplicationServices.LanguageType.Chinese_Simplified)
            {
                if (value.Contains("左"))
                {
                    hAlignment = HorizontalAlignment.Left;
                }
                else if (value.Contains("右"))
                {
                    hAlignment = HorizontalAlignment.Right;
                }
                if (value.Contains("上"))
                {
                    vAlignment = VerticalAlignment.Top;
                }
                else if (value.Contains("下"))
                {
                    vAlignment = VerticalAlignment.Bottom;
                }
                return new NinePatchWpfAlignment(hAlignment, vAlignment);
            }
            throw new NotImplementedException(nameof(NinePatchWpfAlignment) + " 暂不支持其它语言: " + lang.ToString());
        }
        /// <summary>
        /// Only a boxed NinePatchWpfAlignment with both axes matching compares equal.
        /// default(NinePatchWpfAlignment) bypasses the constructor with both enum fields at zero
        /// (Left, Top), so it equals TopLeft.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is NinePatchWpfAlignment)
            {
                var other = (NinePatchWpfAlignment)obj;
                return this.Horizontal == other.Horizontal && this.Vertical == other.Vertical;
            }
            else
            {
                return false;
            }
        }
        public override int GetHashCode()
        {
            // Uses ValueType's hash over the two fields, so values that Equals treats as equal
            // hash equally while the struct holds only these fields.
            return base.GetHashCode();
        }
        /// <summary>
        /// Both operators go through Equals(object), which boxes y on each call.
        /// </summary>
        public static bool operator ==(NinePatchWpfAlignment x, NinePatchWpfAlignment y)
        {
            return x.Equals(y);
        }
        public static bool operator !=(NinePatchWpfAlignment x, NinePatchWpfAlignment y)
        {
            return !x.Equals(y);
        }
    }
}
