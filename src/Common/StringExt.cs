using System;
using System.Runtime.CompilerServices;

namespace Common
{
    /// <summary>
    /// 字符串的扩展方法和常用的字符串常量。
    /// </summary>
    public static class StringExt
    {
        public const string STR_NULL = "null";

        public const string VALID = "有效";

        public const string INVALID = "无效";

        public const string INVALID_ELEM = "无效元素";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNullOrWhiteSpace(this string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }

        /// <summary>
        /// 按序号比较两个字符串，ignoreCase 为 true 时不区分大小写。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool OrdinalEquals(this string str, string other, bool ignoreCase = false)
        {
            return string.Equals(str, other, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// 按序号判断是否包含子串，ignoreCase 为 true 时不区分大小写。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Contains(this string str, string value, bool ignoreCase)
        {
            return str.IndexOf(value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) >= 0;
        }

        /// <summary>
        /// 名称和值，形如 "name: value"。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string NameValue(string name, object value)
        {
            return name + ": " + (value ?? STR_NULL);
        }

        /// <summary>
        /// 换行连接两个字符串。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string LineConcat(this string str, string other)
        {
            return str + Environment.NewLine + other;
        }
    }
}
