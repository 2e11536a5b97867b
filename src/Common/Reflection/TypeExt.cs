using System;
using System.Linq;
using System.Text;

namespace Common.Reflection
{
    /// <summary>
    /// 类型的扩展函数。
    /// </summary>
    public static class TypeExt
    {
        /// <summary>
        /// 类型的完整名称，按 C# 的写法给出泛型参数：
        /// List&lt;int&gt; 给出 "System.Collections.Generic.List&lt;System.Int32&gt;"，
        /// 嵌套类型以 "." 分隔，数组如 "System.Int32[]"。
        /// </summary>
        public static string FullName(this Type type)
        {
            type.AssertNotNull(nameof(type));

            var sb = new StringBuilder();
            appendFullName(sb, type);
            return sb.ToString();
        }

        private static void appendFullName(StringBuilder sb, Type type)
        {
            if (type.IsArray)
            {
                appendFullName(sb, type.GetElementType());
                sb.Append('[').Append(',', type.GetArrayRank() - 1).Append(']');
                return;
            }

            if (type.IsGenericParameter)
            {
                sb.Append(type.Name);
                return;
            }

            // 嵌套类型的泛型参数包括外层类型的参数，按各层声明的个数分配。
            Type[] args = type.GetGenericArguments();
            int used = 0;
            if (type.IsNested)
            {
                Type declaring = type.DeclaringType;
                if (declaring.IsGenericTypeDefinition && !type.IsGenericTypeDefinition)
                {
                    used = declaring.GetGenericArguments().Length;
                    declaring = declaring.MakeGenericType(args.Take(used).ToArray());
                }
                else
                {
                    used = declaring.GetGenericArguments().Length;
                }

                appendFullName(sb, declaring);
                sb.Append('.');
            }
            else if (!string.IsNullOrEmpty(type.Namespace))
            {
                sb.Append(type.Namespace).Append('.');
            }

            string name = type.Name;
            int tick = name.IndexOf('`');
            sb.Append(tick < 0 ? name : name.Substring(0, tick));
            if (args.Length > used)
            {
                sb.Append('<');
                for (int i = used; i < args.Length; i++)
                {
                    if (i > used)
                    {
                        sb.Append(", ");
                    }

                    appendFullName(sb, args[i]);
                }

                sb.Append('>');
            }
        }
    }
}
