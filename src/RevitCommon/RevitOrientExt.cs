using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Common;
using JetBrains.Annotations;
using WindowsRect = System.Windows.Rect;
using WindowsPoint = System.Windows.Point;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace RevitCommon
{
    /// <summary>
    /// <see cref="RevitOrient"/>转字符串类
    /// </summary>
    public static class RevitOrientExt
    {
        /// <summary>
        /// 上
        /// </summary>
        public const string KEY_TOP = "(W)";
        /// <summary>
        /// 下
        /// </summary>
        public const string KEY_BOTTOM = "(S)";
        /// <summary>
        /// 左
        /// </summary>
        public const string KEY_LEFT = "(A)";
        /// <summary>
        /// 右
        /// </summary>
        public const string KEY_RIGHT = "(D)";
        /// <summary>
        /// 前
        /// </summary>
        public const string KEY_FRONT = "(F)";
        /// <summary>
        /// 后
        /// </summary>
        public const string KEY_BACK = "(B)";
        /// <summary>
        /// 上
        /// </summary>
        public const string CHS_TOP = "上";
        /// <summary>
        /// 下
        /// </summary>
        public const string CHS_BOTTOM = "下";
        /// <summary>
        /// 左
        /// </summary>
        public const string CHS_LEFT = "左";
        /// <summary>
        /// 右
        /// </summary>
        public const string CHS_RIGHT = "右";
        /// <summary>
        /// 前
        /// </summary>
        public const string CHS_FRONT = "前";
        /// <summary>
        /// 后
        /// </summary>
        public const string CHS_BACK = "后";
        /// <summary>
        /// 上
        /// </summary>
        public const string ENU_TOP = "Up";
        /// <summary>
        /// 下
        /// </summary>
        public const string ENU_BOTTOM = "Down";
        /// <summary>
        /// 左
        /// </summary>
        public const string ENU_LEFT = "Left";
        /// <summary>
        /// 右
        /// </summary>
        public const string ENU_RIGHT = "Right";
        /// <summary>
        /// 前
        /// </summary>
        public const string ENU_FRONT = "Forward";
        /// <summary>
        /// 后
        /// </summary>
        public const string ENU_BACK = "Backward";

        /// <summary>
        /// Passes only for Front or Back; any side value throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AssertFrontBack(this RevitOrient orient)
        {
            if (orient != RevitOrient.Front && orient != RevitOrient.Back)
            {
                throw new ArgumentOutOfRangeException(nameof(orient), orient.ToString(), "侧边方向的值不能为“前”或“后”");
            }
        }

        /// <summary>
        /// Passes only for Top, Bottom, Left or Right; Front or Back throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AssertSideOrient(this RevitOrient orient)
        {
            if (orient == RevitOrient.Front || orient == RevitOrient.Back)
            {
                throw new ArgumentOutOfRangeException(nameof(orient), orient.ToString(), "管线方向的值只能为“前”或“后”");
            }
        }

        /// <summary>
        /// 反转侧向的方向
        /// </summary>
        /// <param name="sideOrient"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RevitOrient Swap(this RevitOrient sideOrient)
        {
            // Maps each side to its neighbour: Top and Left swap, Bottom and Right swap. Front and
            // Back throw.
            switch (sideOrient)
            {
                case RevitOrient.Top:
                    return RevitOrient.Left;
                case RevitOrient.Bottom:
                    return RevitOrient.Right;
                case RevitOrient.Left:
                    return RevitOrient.Top;
                case RevitOrient.Right:
                    return RevitOrient.Bottom;
            }
            throw ExceptionHelper.ArgumentOutOfRange(nameof(sideOrient), sideOrient.ToString());
        }

        /// <summary>
        /// 反转方向
        /// </summary>
        /// <param name="orient"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RevitOrient Invert(this RevitOrient orient)
        {
            switch (orient)
            {
                case RevitOrient.Top:
                    return RevitOrient.Bottom;
                case RevitOrient.Bottom:
                    return RevitOrient.Top;
                case RevitOrient.Front:
                    return RevitOrient.Back;
                case RevitOrient.Back:
                    return RevitOrient.Front;
                case RevitOrient.Left:
                    return RevitOrient.Right;
                case RevitOrient.Right:
                    return RevitOrient.Left;
            }
            throw ExceptionHelper.ArgumentOutOfRange(nameof(orient), orient.ToString());
        }

        /// <summary>
        /// Builds a label plus its key, e.g. Top in English gives "Up(W)" and in any non-English
        /// language "上(W)". FromString relies on this key suffix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CanBeNull]
        public static string ToString(this RevitOrient orient, LanguageType lang)
        {
            var builder = new StringBuilder();
            // Only the two English variants get English words; every other language falls back to
            // Chinese.
            if(lang == LanguageType.English_USA || lang == LanguageType.English_GB)
            {
                switch (orient)
                {
                    case RevitOrient.Top:
                        builder.Append(ENU_TOP);
                        break;
                    case RevitOrient.Bottom:
                        builder.Append(ENU_BOTTOM);
                        break;
                    case RevitOrient.Front:
                        builder.Append(ENU_FRONT);
                        break;
                    case RevitOrient.Back:
                        builder.Append(ENU_BACK);
                        break;
                    case RevitOrient.Left:
                        builder.Append(ENU_LEFT);
                        break;
                    case RevitOrient.Right:
                        builder.Append(ENU_RIGHT);
                        break;
                }
            }
            else
            {
                switch (orient)
                {
                    case RevitOrient.Top:
                        builder.Append(CHS_TOP);
                        break;
                    case RevitOrient.Bottom:
                        builder.Append(CHS_BOTTOM);
                        break;
                    case RevitOrient.Front:
                        builder.Append(CHS_FRONT);
                        break;
                    case RevitOrient.Back:
                        builder.Append(CHS_BACK);
                        break;
                    case RevitOrient.Left:
                        builder.Append(CHS_LEFT);
                        break;
                    case RevitOrient.Right:
                        builder.Append(CHS_RIGHT);
                        break;
                }
            }
            switch (orient)
            {
                case RevitOrient.Top:
                    builder.Append(KEY_TOP);
                    break;
                case RevitOrient.Bottom:
                    builder.Append(KEY_BOTTOM);
                    break;
                case RevitOrient.Front:
                    builder.Append(KEY_FRONT);
                    break;
                case RevitOrient.Back:
                    builder.Append(KEY_BACK);
                    break;
                case RevitOrient.Left:
                    builder.Append(KEY_LEFT);
                    break;
                case RevitOrient.Right:
                    builder.Append(KEY_RIGHT);
                    break;
            }
            var str = builder.ToString();
            // An orientation value outside the six known ones appends nothing, so null is returned
            // instead of an empty string.
            return string.IsNullOrWhiteSpace(str) ? null : str;
        }

        /// <summary>
        /// 从字符串解析
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RevitOrient FromString(string str)
        {
            // Blank input defaults to Front.
            if (string.IsNullOrWhiteSpace(str))
            {
                return RevitOrient.Front;
            }
            // Upper-casing makes the English words and keys match case-insensitively; the Chinese
            // characters are unaffected.
            str = str.ToUpper();
            // Order matters: the first direction whose word or key appears anywhere wins, so a
            // string holding both "Up" and "(S)" parses as Top.
            if (str.Contains(CHS_TOP) || str.Contains(ENU_TOP.ToUpper()) || str.Contains(KEY_TOP))
            {
                return RevitOrient.Top;
            }
            if (str.Contains(CHS_BOTTOM) || str.Contains(ENU_BOTTOM.ToUpper()) || str.Contains(KEY_BOTTOM))
            {
                return RevitOrient.Bottom;
            }
            if (str.Contains(CHS_LEFT) || str.Contains(ENU_LEFT.ToUpper()) || str.Contains(KEY_LEFT))
            {
                return RevitOrient.Left;
            }
            if (str.Contains(CHS_RIGHT) || str.Contains(ENU_RIGHT.ToUpper()) || str.Contains(KEY_RIGHT))
            {
                return RevitOrient.Right;
            }
            if (str.Contains(CHS_FRONT) || str.Contains(ENU_FRONT.ToUpper()) || str.Contains(KEY_FRONT))
            {
                return RevitOrient.Front;
            }
            if (str.Contains(CHS_BACK) || str.Contains(ENU_BACK.ToUpper()) || str.Contains(KEY_BACK))
            {
                return RevitOrient.Back;
            }
            // Unrecognized text also defaults to Front rather than throwing.
            return RevitOrient.Front;
        }
    }

    /// <summary>
    /// WPF binding converter that shows an orientation in the current application language and
    /// parses edited text back.
    /// </summary>
    [ValueConversion(typeof(RevitOrient), typeof(string))]
    public class RevitOrientToStrConverter : IValueConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is RevitOrient orient)
            {
                // Uses the application language, not the culture argument supplied by WPF.
                return orient.ToString(Workspace.App.Language);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or unparsable values become Front rather than a binding error.
            return RevitOrientExt.FromString(value?.ToString());
        }
    }
}
