using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Common
{
    /// <summary>
    /// 通用的参数验证：参数不合格时抛出 ArgumentException 或其派生异常，参数名取自 argName。
    /// Revit 对象的验证见 RevitCommon.ArgumentHelper。
    /// </summary>
    public static class ArgumentHelper
    {
        [DebuggerStepThrough]
        public static void AssertNotNull<T>(T arg, string argName)
        {
            if (arg == null)
                throw new ArgumentNullException(argName);
        }

        /// <summary>
        /// With assertItems, every item must be non-null as well.
        /// </summary>
        [DebuggerStepThrough]
        public static void AssertNotNull<T>(IEnumerable<T> arg, string argName, bool assertItems)
        {
            AssertNotNull(arg, argName);
            if (assertItems && arg.Any(x => x == null))
                throw ExceptionHelper.CollectionItemNull(argName);
        }

        [DebuggerStepThrough]
        public static void AssertNotNullOrEmpty(string arg, string argName)
        {
            AssertNotNull(arg, argName);
            if (arg.Length == 0)
                throw ExceptionHelper.StringEmpty(argName);
        }

        /// <summary>
        /// A sequence that is not a collection is enumerated up to its first item.
        /// </summary>
        [DebuggerStepThrough]
        public static void AssertNotNullOrEmpty<T>(IEnumerable<T> arg, string argName)
        {
            AssertNotNull(arg, argName);
            if (!arg.Any())
                throw ExceptionHelper.CollectionEmpty(argName);
        }

        [DebuggerStepThrough]
        public static void AssertNotNullOrWhiteSpace(string arg, string argName)
        {
            AssertNotNullOrEmpty(arg, argName);
            if (string.IsNullOrWhiteSpace(arg))
                throw new ArgumentException(StringUtil.Format(Locale.Exceptions.StringWhiteSpace, argName), argName);
        }

        [DebuggerStepThrough]
        public static void AssertNotEmpty(Guid arg, string argName)
        {
            if (arg == Guid.Empty)
                throw new ArgumentException(StringUtil.Format(Locale.Exceptions.GuidEmpty, argName), argName);
        }

        /// <summary>
        /// 0 and NaN are rejected as well as negative numbers.
        /// </summary>
        [DebuggerStepThrough]
        public static void AssertPositive(double arg, string argName)
        {
            if (!(arg > 0))
                throw ExceptionHelper.ArgumentMustBePositive(argName, arg);
        }
    }

    /// <summary>
    /// Extension forms so a caller can write arg.AssertNotNull(nameof(arg)); each forwards
    /// unchanged to ArgumentHelper and throws the same exception.
    /// </summary>
    public static class ArgumentHelperExtensions
    {
        [DebuggerStepThrough]
        public static void AssertNotNull<T>(this T arg, string argName = null)
        {
            ArgumentHelper.AssertNotNull(arg, argName);
        }

        [DebuggerStepThrough]
        public static void AssertNotNull<T>(this IEnumerable<T> arg, string argName, bool assertItems)
        {
            ArgumentHelper.AssertNotNull(arg, argName, assertItems);
        }

        /// <summary>
        /// Same as AssertNotNull, for callers whose T may be a value type.
        /// </summary>
        [DebuggerStepThrough]
        public static void AssertGenericNotNull<T>(this T arg, string argName)
        {
            ArgumentHelper.AssertNotNull(arg, argName);
        }

        [DebuggerStepThrough]
        public static void AssertNotNullOrEmpty(this string arg, string argName)
        {
            ArgumentHelper.AssertNotNullOrEmpty(arg, argName);
        }

        [DebuggerStepThrough]
        public static void AssertNotNullOrEmpty<T>(this IEnumerable<T> arg, string argName)
        {
            ArgumentHelper.AssertNotNullOrEmpty(arg, argName);
        }

        [DebuggerStepThrough]
        public static void AssertNotNullOrWhiteSpace(this string arg, string argName)
        {
            ArgumentHelper.AssertNotNullOrWhiteSpace(arg, argName);
        }

        [DebuggerStepThrough]
        public static void AssertNotEmpty(this Guid arg, string argName)
        {
            ArgumentHelper.AssertNotEmpty(arg, argName);
        }

        [DebuggerStepThrough]
        public static void AssertPositive(this double arg, string argName)
        {
            ArgumentHelper.AssertPositive(arg, argName);
        }
    }
}
