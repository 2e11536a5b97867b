using System;
using System.IO;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    /// <summary>
    ///     文件操作帮助类。
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        ///     尝试获取给定文档的工作目录。
        /// </summary>
        /// <exception cref="DocumentHasNoGuidException">
        ///     没有文档的 Guid，没办法保存，所以抛异常。
        /// </exception>
        /// <param name="doc">文档对象。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDocWorkDir(Document doc)
        {
            doc.AssertNotNullAndValid("doc");

            Guid guid;
            if (!DocInfoManager.TryGetGuid(doc, out guid))
            {
                throw new DocumentHasNoGuidException("文档没有 Guid。");
            }

            // Folder is the app local directory plus the document Guid text, so each document
            // gets its own folder.
            return Path.Combine(AppContext.AppPathUtils.GetNaiveAppLocalDir(), guid.ToString());
        }

        /// <summary>
        ///     获取本应用程序专有的临时文件目录，当前目录路径：
        ///     <code>
        /// %temp%\Soldarix\NorneRix 
        /// </code>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetNorneRixTempDir()
        {
            // Path is the system temp folder, then "Soldarix", then "NorneRix"; nothing here
            // creates the folder.
            return Path.Combine(Path.GetTempPath(), "Soldarix", "NorneRix");
        }

        /// <summary>
        ///     获取 REVT 的单次生命周期程序会话的文档的临时目录。
        /// </summary>
        /// <param name="doc">文档。</param>
        /// <exception cref="DocumentHasNoGuidException">
        ///     没有文档的 Guid，没办法保存，所以抛异常。
        /// </exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDocTempDir(Document doc)
        {
            // Unlike GetDocWorkDir, this checks only for null, not document validity.
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            Guid guid;
            if (!DocInfoManager.TryGetGuid(doc, out guid))
            {
                throw new DocumentHasNoGuidException("文档没有 Guid。");
            }

            // Not cached, so each document gets its own folder under the temp directory, keyed by
            // its Guid.
            return Path.Combine(GetNorneRixTempDir(), guid.ToString());
        }

        /// <summary>
        ///     获取文档对应的临时文件路径。调用该方法后，在目录中创建临时文件，
        ///     以 <see cref="Guid.NewGuid()" /> 为文档名，无扩展名。
        /// </summary>
        /// <param name="doc">文档。</param>
        /// <exception cref="DocumentHasNoGuidException">
        ///     没有文档的 Guid，没办法保存，所以抛异常。
        /// </exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDocTempFile(Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            // A new Guid on every call yields a fresh name with no extension; the file and its
            // folder are not created here.
            return Path.Combine(GetDocTempDir(doc), Guid.NewGuid().ToString());
        }
    }
}
