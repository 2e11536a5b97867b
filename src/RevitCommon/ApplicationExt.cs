/*
 * Reads type names from a family file without opening it in Revit. Revit extracts the family's
 * PartAtom XML into a temporary file, and that text is read back. GetSymbolNames parses the Atom
 * feed for part titles, and ExistsSymbol searches those titles for one name, so each call
 * re-extracts and re-parses the file. ConvertToCurrentVersion passes its arguments straight to
 * DocumentUtils.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Common;
using Common.Collections;
using NLog;
using System.Xml;

namespace RevitCommon
{
    /// <summary>
    /// <see cref="Autodesk.Revit.ApplicationServices.Application"/>扩展。
    /// </summary>
    public static class ApplicationExt
    {
        /// <summary>
        /// 获取族文件中的PartAtom文本内容。
        /// </summary>
        /// <param name="app"></param>
        /// <param name="familyFilePath"></param>
        /// <returns></returns>
        public static string GetFamilyPartAtom(this Application app, string familyFilePath)
        {
            // GetTempFileName creates the empty file on disk, and the extraction writes into it.
            string tempFilePath = Path.GetTempFileName(); // 随机生成的名称：eg. %TEMP%\tmp2862.tmp
            try
            {
                app.ExtractPartAtomFromFamilyFile(familyFilePath, tempFilePath);
                return File.ReadAllText(tempFilePath);
            }
            finally
            {
                // Runs even when extraction or reading throws, so each call leaves no temporary
                // file behind.
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        /// <summary>
        /// 获取族文件中的所有类型的名称。
        /// </summary>
        /// <param name="app"></param>
        /// <param name="familyFilePath"></param>
        /// <returns></returns>
        public static IList<string> GetSymbolNames(this Application app, string familyFilePath)
        {
            string partAtom = app.GetFamilyPartAtom(familyFilePath);
            // Missing PartAtom text gives null rather than an empty list, so callers must handle
            // both.
            if (string.IsNullOrEmpty(partAtom))
            {
                return null;
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities that the XML
            // refers to.
            doc.XmlResolver = null;
            doc.LoadXml(partAtom);
            XmlNamespaceManager mgr = new XmlNamespaceManager(doc.NameTable);
            // The prefixes map the Atom namespace to "ns" and the Autodesk partatom namespace to
            // "A". The query depends on them, because both namespaces appear in the element path.
            mgr.AddNamespace("ns", "http://www.w3.org/2005/Atom");
            mgr.AddNamespace("A", "urn:schemas-autodesk-com:partatom");
            // Each entry/family/part/title element is one type. Its inner text becomes one name,
            // and duplicates are kept in document order.
            XmlNodeList nodes = doc.SelectNodes("/ns:entry/A:family/A:part/ns:title", mgr);
            if (nodes == null)
            {
                return null;
            }
            IList<string> symbolNames = new List<string>();
            foreach (XmlNode node in nodes)
            {
                symbolNames.Add(node.InnerText);
            }
            return symbolNames;
        }

        /// <summary>
        /// 判断族文件中是否存在某个类型。
        /// </summary>
        /// <param name="app"></param>
        /// <param name="familyFilePath"></param>
        /// <param name="symbolName"></param>
        /// <returns></returns>
        public static bool ExistsSymbol(this Application app, string familyFilePath, string symbolName)
        {
            IList<string> symbolNames = app.GetSymbolNames(familyFilePath);
            // No names at all, whether null or empty, means the type cannot exist.
            if (symbolNames == null || symbolNames.IsEmpty())
            {
                return false;
            }

            // Any stops at the first name that StringExt.OrdinalEquals accepts with its third
            // argument set to true.
            return symbolNames.Any(a => StringExt.OrdinalEquals(a, symbolName, true));
        }

        /// <summary>
        /// 将源rft文件转换为当前版本，会自动备份原文件。
        /// </summary>
        /// <param name="app"></param>
        /// <param name="srcPath"></param>
        /// <param name="tgtPath"></param>
        /// <param name="overwrite"></param>
        public static void ConvertToCurrentVersion(this Application app, string srcPath, string tgtPath, bool overwrite)
        {
            DocumentUtils.ConvertToCurrentVersion(app, srcPath, tgtPath, overwrite);
        }
    }
}
