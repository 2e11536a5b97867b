using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace Common
{
    /// <summary>
    /// 按声明类型 T 序列化为 Xml 文件、并从 Xml 文件导入。
    /// T 为接口或抽象类时，根元素名取自 T 的 XmlRoot（无则为类型名），实际类型须列在 T 的 XmlInclude 中，
    /// 并以 xsi:type 记入文件，如 &lt;Rule xsi:type="CollisionRule"&gt;，导入时据此创建对应类型的对象。
    /// </summary>
    public static class XmlSerializeHelper
    {
        private static readonly Dictionary<Type, XmlSerializer> serializers = new Dictionary<Type, XmlSerializer>();

        /// <summary>
        /// 将对象按类型 T 序列化为 Xml 后保存到文件 filePath；文件已存在时覆盖。
        /// </summary>
        public static void SaveAs<T>(T obj, string filePath)
        {
            obj.AssertNotNull(nameof(obj));
            filePath.AssertNotNullOrEmpty(nameof(filePath));

            var xmlSettings = new XmlWriterSettings
            {
                OmitXmlDeclaration = false,     //保留 xml 声明头
                DoNotEscapeUriAttributes = false,
                Indent = true
            };

            using (var fs = File.Create(filePath))
            using (var xw = XmlWriter.Create(fs, xmlSettings))
            {
                getSerializer(typeof(T)).Serialize(xw, obj);
                xw.Flush();
            }
        }

        /// <summary>
        /// 从 Xml 文件 filePath 导入，按类型 T 反序列化为对象。
        /// 文件不存在时抛出 FileNotFoundException，内容无效时抛出 InvalidOperationException。
        /// </summary>
        public static T Load<T>(string filePath)
        {
            filePath.AssertNotNullOrEmpty(nameof(filePath));
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("文件不存在。", filePath);
            }

            using (var fileStream = File.OpenRead(filePath))
            {
                return (T)getSerializer(typeof(T)).Deserialize(fileStream);
            }
        }

        private static XmlSerializer getSerializer(Type type)
        {
            // A serializer built with extra types or a root is compiled anew on each construction,
            // so one is kept per declared type.
            lock (serializers)
            {
                if (!serializers.TryGetValue(type, out XmlSerializer serializer))
                {
                    serializer = createSerializer(type);
                    serializers.Add(type, serializer);
                }

                return serializer;
            }
        }

        private static XmlSerializer createSerializer(Type type)
        {
            if (!type.IsInterface && !type.IsAbstract)
            {
                return new XmlSerializer(type);
            }

            var root = type.GetCustomAttribute<XmlRootAttribute>();
            var xmlRoot = new XmlRootAttribute(string.IsNullOrEmpty(root?.ElementName) ? type.Name : root.ElementName);
            Type[] includes = type.GetCustomAttributes<XmlIncludeAttribute>()
                                  .Select(x => x.Type)
                                  .Where(x => x != null)
                                  .ToArray();

            // Declared as object, the root carries xsi:type with the actual class, which must be
            // one of the included types.
            return new XmlSerializer(typeof(object), null, includes, xmlRoot, null);
        }
    }
}
