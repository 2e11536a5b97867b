using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Common
{
    /// <summary>
    /// 定义用于将对象序列化为 Xml 文件、并从 Xml 文件导入的方法的抽象基类。
    /// 派生类的每个带 getter 与 setter 的公共属性成为一个元素。
    /// </summary>
    [Serializable]
    public abstract class XmlSerializeBase
    {
        /// <summary>
        /// 对象对应的文件路径；不写入 Xml，由 Load 设置，供 Save 使用。
        /// </summary>
        [XmlIgnore]
        public string FilePath { get; set; }

        /// <summary>
        /// 将对象序列化为 Xml 后保存到文件，文件路径由 FilePath 指定。
        /// </summary>
        public void Save()
        {
            SaveAs(FilePath);
        }

        /// <summary>
        /// 将对象序列化为 Xml 后保存到文件，文件路径由 filePath 指定；文件已存在时覆盖。
        /// </summary>
        /// <param name="filePath"></param>
        public void SaveAs(string filePath)
        {
            filePath.AssertNotNullOrEmpty(nameof(filePath));

            var xmlSettings = new XmlWriterSettings
            {
                OmitXmlDeclaration = false,     //保留 xml 声明头
                DoNotEscapeUriAttributes = false,
                Indent = true
            };

            // The folder is created on first save, so a fresh install can write its settings.
            string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(dir);

            using (var fs = File.Create(filePath))
            using (var xw = XmlWriter.Create(fs, xmlSettings))
            {
                var xs = new XmlSerializer(GetType());
                xs.Serialize(xw, this);
                xw.Flush();
            }
        }

        /// <summary>
        /// 从 Xml 文件导入反序列化为对象，文件路径由参数 filePath 指定，并记入 FilePath。
        /// 文件不存在时抛出 FileNotFoundException，内容无效时抛出 InvalidOperationException；
        /// 由调用者决定是否改用默认值。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <returns></returns>
        protected static T Load<T>(string filePath) where T : XmlSerializeBase
        {
            filePath.AssertNotNullOrEmpty(nameof(filePath));
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException("文件不存在。", filePath);
            }

            T obj;
            using (var fileStream = File.OpenRead(filePath))
            {
                var ser = new XmlSerializer(typeof(T));
                obj = (T)ser.Deserialize(fileStream);
            }
            obj.FilePath = filePath;

            return obj;
        }
    }
}
