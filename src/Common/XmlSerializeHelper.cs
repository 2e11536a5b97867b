using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace Common
{
    /// <summary>
    /// 序列化为 Xml 文件、并从 Xml 文件导入。
    /// 对象按其 ISerializable / [Serializable] 契约写入，文件记下实际类型，
    /// 因此接口类型的成员（如规则的记录与种类）也能写入并还原为对应类型的对象。
    /// </summary>
    public static class XmlSerializeHelper
    {
        /// <summary>
        /// 将对象序列化为 Xml 后保存到文件 filePath；文件已存在时覆盖。
        /// </summary>
        public static void SaveAs<T>(T obj, string filePath)
        {
            obj.AssertNotNull(nameof(obj));
            filePath.AssertNotNullOrEmpty(nameof(filePath));

            var xmlSettings = new XmlWriterSettings
            {
                OmitXmlDeclaration = false,     //保留 xml 声明头
                Indent = true
            };

            using (var fs = File.Create(filePath))
            using (var xw = XmlWriter.Create(fs, xmlSettings))
            {
                new NetDataContractSerializer().WriteObject(xw, obj);
                xw.Flush();
            }
        }

        /// <summary>
        /// 从 Xml 文件 filePath 导入为类型 T 的对象。
        /// 文件不存在时抛出 FileNotFoundException，内容无效时抛出 SerializationException。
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
                return (T)new NetDataContractSerializer { Binder = new ModelSerializationBinder() }.ReadObject(fileStream);
            }
        }
    }
}
