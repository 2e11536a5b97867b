/*
 * Finds, creates and deletes DataStorage elements in a Revit document by their Name, and wraps the
 * document-information storage whose name comes from AppContext.Global. Create and delete both
 * look up by name first. Creating a name that already exists throws, and deleting a missing one
 * returns null. Creating and deleting change the document, so under the Revit API they need a
 * transaction the caller has already started; none of these methods opens one.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Common;
using JetBrains.Annotations;

namespace RevitCommon
{
    /// <summary>
    /// <see cref="DataStorage"/>管理器
    /// </summary>
    public static class DataStorageManager
    {
        /// <summary>
        /// 按照指定名称获取数据存储器
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CanBeNull]
        public static DataStorage GetDataStorage([NotNull] Document doc, [NotNull] string name)
        {
            doc.AssertNotNull(nameof(doc));
            name.AssertNotNullOrEmpty(nameof(name));
            // Collects every DataStorage element and returns the first whose Name equals name
            // ordinally, or null when none matches.
            var dataStorage = new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .FirstOrDefault(it => name.OrdinalEquals(it.Name)) as DataStorage;
            return dataStorage;
        }

        /// <summary>
        /// 创建数据存储器
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        public static DataStorage CreateDataStorage([NotNull] Document doc, [NotNull] string name)
        {
            doc.AssertNotNull(nameof(doc));
            name.AssertNotNullOrEmpty(nameof(name));
            var dataStorage = GetDataStorage(doc, name);
            if (dataStorage != null)
            {
                throw new InvalidOperationException($"名称为 {name} 的 DataStorage 已在存。");
            }
            // The element is created without the requested name, so the name is set right after;
            // the lookups above find storages only by this name.
            dataStorage = DataStorage.Create(doc);
            dataStorage.Name = name;
            return dataStorage;
        }
        /// <summary>
        /// 按照指定名称删除 <see cref="DataStorage"/>
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <returns>若存在，删除 <see cref="DataStorage"/> 实例 Id，不存在返回 null。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CanBeNull]
        public static ElementId DeleteDataStorage([NotNull] Document doc, [NotNull] string name)
        {
            doc.AssertNotNull(nameof(doc));
            name.AssertNotNullOrEmpty(nameof(name));
            var dataStorage = GetDataStorage(doc, name);
            if (dataStorage == null)
            {
                return null;
            }
            // The id is read before deletion because it is what the caller receives to tell that
            // something was removed.
            var eid = dataStorage.Id;
            doc.Delete(eid);
            return eid;
        }

        /// <summary>
        /// 获取文档信息专用的 <see cref="DataStorage"/>
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [CanBeNull]
        public static DataStorage GetDocInfoDataStorage([NotNull] Document doc)
        {
            doc.AssertNotNull(nameof(doc));
            return GetDataStorage(doc, AppContext.Global.DocInfoDataStorageName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [NotNull]
        public static DataStorage CreateDocInfoDataStorage([NotNull] Document doc)
        {
            doc.AssertNotNull(nameof(doc));
            return CreateDataStorage(doc, AppContext.Global.DocInfoDataStorageName);
        }
    }
}
