/*
 * Builds the exceptions for common argument and collection errors but never throws them, so each
 * caller writes throw in front of the call. Most messages come from a Locale.Exceptions template
 * filled by StringUtil.Format, with the parameter name first and the offending values after it, in
 * the order the template expects. The methods share no state, so they can be called in any order.
 */
using System;

namespace Common
{
    /// <summary>
    /// 创建参数、集合等常见异常；消息取自 Locale.Exceptions，调用者负责 throw：
    /// throw ExceptionHelper.ArgumentNegative(nameof(index), index);
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// 参数为 null。
        /// </summary>
        public static ArgumentNullException ArgumentNull(string paramName)
        {
            // No template is passed, so the message is the framework's default null-argument text
            // for paramName.
            return new ArgumentNullException(paramName);
        }

        /// <summary>
        /// 参数必须为正数，actualValue 为实际值（已格式化的文本）。
        /// </summary>
        public static ArgumentOutOfRangeException ArgumentMustBePositive(string paramName, object actualValue)
        {
            // actualValue is stored on the exception as ActualValue and is also the template's
            // second argument, so ArgumentMustBePositive("count", 0) carries both "count" and 0 in
            // its message.
            return new ArgumentOutOfRangeException(paramName, actualValue,
                StringUtil.Format(Locale.Exceptions.ArgumentMustBePositive, paramName, actualValue));
        }

        /// <summary>
        /// 参数不能为负数。
        /// </summary>
        public static ArgumentOutOfRangeException ArgumentNegative(string paramName, object actualValue)
        {
            return new ArgumentOutOfRangeException(paramName, actualValue,
                StringUtil.Format(Locale.Exceptions.ArgumentNegative, paramName, actualValue));
        }

        /// <summary>
        /// 参数超出了允许的范围。
        /// </summary>
        public static ArgumentOutOfRangeException ArgumentOutOfRange(string paramName, object actualValue)
        {
            return new ArgumentOutOfRangeException(paramName, actualValue,
                StringUtil.Format(Locale.Exceptions.ArgumentOutOfRange, paramName, actualValue));
        }

        /// <summary>
        /// 参数不在 minValue 与 maxValue 之间。
        /// </summary>
        public static ArgumentOutOfRangeException ArgumentOutOfRange(string paramName, object actualValue, object minValue, object maxValue)
        {
            // minValue and maxValue appear only in the message, as the third and fourth arguments.
            // The exception itself keeps just paramName and actualValue.
            return new ArgumentOutOfRangeException(paramName, actualValue,
                StringUtil.Format(Locale.Exceptions.ArgumentOutOfRangeBetween, paramName, actualValue, minValue, maxValue));
        }

        /// <summary>
        /// 参数的类型不符合要求。
        /// </summary>
        public static ArgumentException ArgumentWrongType(string paramName)
        {
            // ArgumentException takes the message first and paramName second, the reverse of the
            // ArgumentOutOfRangeException constructor used above.
            return new ArgumentException(StringUtil.Format(Locale.Exceptions.ArgumentWrongType, paramName), paramName);
        }

        /// <summary>
        /// 参数的值 actualValue 与类型 type 不符。
        /// </summary>
        public static ArgumentException ArgumentWrongType(string paramName, object actualValue, Type type)
        {
            // type is formatted into the message as the third argument, after paramName and
            // actualValue.
            return new ArgumentException(StringUtil.Format(Locale.Exceptions.ArgumentWrongType_Specific, paramName, actualValue, type), paramName);
        }

        /// <summary>
        /// 集合为空。
        /// </summary>
        public static ArgumentException CollectionEmpty(string paramName)
        {
            return new ArgumentException(StringUtil.Format(Locale.Exceptions.CollectionEmpty, paramName), paramName);
        }

        /// <summary>
        /// 集合中有为 null 的项。
        /// </summary>
        public static ArgumentException CollectionItemNull(string paramName)
        {
            return new ArgumentException(StringUtil.Format(Locale.Exceptions.CollectionItemNull, paramName), paramName);
        }

        /// <summary>
        /// 比较器比较集合中的两项时失败，innerException 为比较器抛出的异常（同 Array.Sort）。
        /// </summary>
        public static InvalidOperationException CollectionItemCompareFailed(Exception innerException)
        {
            // The comparer's exception is kept as InnerException. The template is used as it
            // stands, without formatting, and no parameter name is attached.
            return new InvalidOperationException(Locale.Exceptions.CollectionItemCompareFailed, innerException);
        }

        /// <summary>
        /// 参数的值不是枚举 enumType 中定义的值。
        /// </summary>
        public static ArgumentException EnumValueNotFound(Type enumType, string paramName)
        {
            // Here the enum type comes before paramName in the format arguments, unlike the other
            // methods, so the template's placeholders must follow that order.
            return new ArgumentException(StringUtil.Format(Locale.Exceptions.EnumValueNotFound, enumType, paramName), paramName);
        }

        /// <summary>
        /// 偏移量与长度超出了数组或集合的范围。
        /// </summary>
        public static ArgumentException InvalidOffsetLength()
        {
            // The exception carries no ParamName, and its template is used without formatting.
            return new ArgumentException(Locale.Exceptions.InvalidOffsetLength);
        }

        /// <summary>
        /// 字符串为空。
        /// </summary>
        public static ArgumentException StringEmpty(string paramName)
        {
            return new ArgumentException(StringUtil.Format(Locale.Exceptions.StringEmpty, paramName), paramName);
        }
    }
}
