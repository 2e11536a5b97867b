/*
 * Document-level helpers for Revit: saving a file under the running version, comparing documents,
 * looking up elements, and working with the active document through the shared Workspace.UiApp.
 * SwitchCurrentDocument and GetUiDocument both rely on IsSame to decide whether a document is the
 * one currently shown.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;

namespace RevitCommon
{
    public static class DocumentUtils
    {
        /// <summary>
        /// Opens sourcePath, creates the target folder when it is missing, and saves a copy at
        /// targetPath. It then closes the opened document without saving it, so the source file
        /// itself is not rewritten. SaveAs fails when the target exists and overwrite is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConvertToCurrentVersion(Application app, string sourcePath, string targetPath, bool overwrite)
        {
            sourcePath.AssertNotNullOrEmpty("sourcePath");
            targetPath.AssertNotNullOrEmpty("targetPath");
            var oo = new OpenOptions { AllowOpeningLocalByWrongUser = true };
            ModelPath path = ModelPathUtils.ConvertUserVisiblePathToModelPath(sourcePath);
            Document document = app.OpenDocumentFile(path, oo);
            FileInfo fileInfo = new FileInfo(targetPath);
            DirectoryInfo directory = fileInfo.Directory;
            if (!directory.Exists)
            {
                directory.Create();
            }

            SaveAsOptions so = new SaveAsOptions { OverwriteExistingFile = overwrite };
            document.SaveAs(targetPath, so);
            document.Close(false);
        }

        /// <summary>
        /// Treats two documents as the same only when both the path name and the title match
        /// through OrdinalEquals with its flag set to true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSame(Document doc1, Document doc2)
        {
            doc1.AssertNotNull("doc1");
            doc2.AssertNotNull("doc2");
            return doc1.PathName.OrdinalEquals(doc2.PathName, true) && doc1.Title.OrdinalEquals(doc2.Title, true);
        }

        /// <summary>
        ///     获取文档中的第一个有给定名称的指定Revit对象。
        /// </summary>
        /// <typeparam name="T">Revit元素类型</typeparam>
        /// <param name="doc">Revit文档</param>
        /// <param name="name">名称</param>
        /// <returns>匹配到的第一个Revit元素</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T GetFirstElement<T>(Document doc, string name) where T : Element
        {
            doc.AssertNotNull("doc");
            name.AssertNotNullOrEmpty("name");
            // OfClass narrows the collector to elements of type T, and the first one whose Name
            // matches is returned; when nothing matches, FirstOrDefault gives null and the cast
            // passes that null through.
            var elementCollector = new FilteredElementCollector(doc);
            elementCollector.OfClass(typeof(T));
            return elementCollector.FirstOrDefault(a => a.Name.OrdinalEquals(name, true)) as T;
        }

        /// <summary>
        /// 获取一批对象。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<Element> GetElements(Document doc, ICollection<ElementId> ids)
        {
            doc.AssertNotNull("doc");
            ids.AssertNotNull("ids");
            var list = new List<Element>();
            if (ids != null)
            {
                // Each id is resolved through doc.GetElement, so the result keeps the order and
                // count of ids, duplicates included.
                list.AddRange(ids.Select(doc.GetElement));
            }

            return list;
        }

        /// <summary>
        /// 激活 <paramref name="doc"/>.
        /// </summary>
        /// <returns>当前激活的文档是否被切换。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SwitchCurrentDocument(Document doc)
        {
            doc.AssertNotNull("doc");
            // Returns false without doing anything when doc is already active. Otherwise doc needs
            // a saved path, because OpenAndActivateDocument opens by path; an unsaved document
            // raises DocumentPathNullException.
            UIDocument uiDocument = Workspace.UiApp.ActiveUIDocument;
            if (IsSame(uiDocument.Document, doc))
            {
                return false;
            }

            string pathName = doc.PathName;
            if (pathName.IsNullOrEmpty())
            {
                throw new DocumentPathNullException(doc);
            }

            Workspace.UiApp.OpenAndActivateDocument(pathName);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UIDocument GetUiDocument(Document doc)
        {
            doc.AssertNotNull("doc");
            // Only the active UI document can be returned; any other document raises
            // ArgumentException instead of being opened.
            UIDocument uiDocument = Workspace.UiApp.ActiveUIDocument;
            if (!IsSame(uiDocument.Document, doc))
            {
                throw new System.ArgumentException("doc 不是当前文档。");
            }

            return uiDocument;
        }
    }
}
