/*
 * Resolves each type name that a serialized file asks for and lets the serializer create only an
 * allowed set of types, throwing SerializationException for any other. BindToType resolves the
 * name, and IsAllowed checks the result recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Common
{
    /// <summary>
    /// 读取规则、过滤器文件时只放行其中应有的类型：本程序集的类型、枚举、基本类型、字符串、Guid，
    /// 以及由它们组成的 List 与数组；其余类型抛出 SerializationException，不予创建。
    /// </summary>
    public sealed class ModelSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // NetDataContractSerializer 以 "0" 记 mscorlib
            var type = assemblyName == "0"
                ? typeof(object).Assembly.GetType(typeName)
                : Type.GetType(typeName + ", " + assemblyName);
            // A name that resolves to no type is rejected the same way as a disallowed one.
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("文件中的类型不允许读取：" + typeName);
            }
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray) return IsAllowed(type.GetElementType());
            if (type.IsGenericType)
            {
                // Only List<> passes among generic types, so Dictionary<string, int> is refused
                // even though both of its arguments would be allowed.
                return type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsAllowed);
            }
            return type.Assembly == typeof(ModelSerializationBinder).Assembly || type.IsEnum || type.IsPrimitive
                   || type == typeof(string) || type == typeof(Guid);
        }
    }
}
