/*
 * Stores a per-document Guid and a recorded Revit version as extensible-storage entities on the
 * document-information DataStorage, with one schema each from AppContext.SchemaFactory. Each read
 * has a Document overload that finds that storage and a DataStorage overload that reads the
 * entity. A missing storage or entity returns false instead of throwing. Writers create the
 * storage on demand and need a transaction the caller has opened, while the Delete methods open
 * and commit their own. The two entities are independent, so deleting one leaves the other in
 * place.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Common;
using JetBrains.Annotations;

namespace RevitCommon
{
    /// <summary>
    /// 文档信息管理器
    /// </summary>
    public static class DocInfoManager
    {
        #region 文档的 Guid
        /// <summary>
        /// 尝试获取文档的 Guid
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static bool TryGetGuid([NotNull] Document doc, out Guid guid)
        {
            doc.AssertNotNull(nameof(doc));
            // guid is assigned its default before any early return, as an out parameter must be.
            guid = default;
            var dataStorage = DataStorageManager.GetDocInfoDataStorage(doc);
            if (dataStorage == null)
            {
                return false;
            }
            return TryGetGuid(dataStorage, out guid);
        }

        /// <summary>
        /// 尝试获取文档的 Guid
        /// </summary>
        /// <param name="dataStorage"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public static bool TryGetGuid([NotNull] DataStorage dataStorage, out Guid guid)
        {
            dataStorage.AssertNotNull(nameof(dataStorage));
            guid = default;
            var entity = dataStorage.GetEntity(AppContext.SchemaFactory.DocGuidSchema);
            // GetEntity yields an entity that is not valid when nothing of this schema is stored,
            // which counts as no Guid rather than an error.
            if (!entity.IsValid())
            {
                return false;
            }
            try
            {
                // The field name must match the one in DocGuidSchema; any failure reading it, such
                // as a name or type mismatch, is reported as false.
                guid = entity.Get<Guid>("Guid");
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 为文档创建一个 Guid
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static Guid CreateGuid([NotNull] Document doc)
        {
            doc.AssertNotNull(nameof(doc));
            // Reuses the storage when present and creates it otherwise; creating it modifies the
            // document, so the caller must already be inside a transaction.
            var dataStorage = DataStorageManager.GetDocInfoDataStorage(doc) ?? DataStorageManager.CreateDocInfoDataStorage(doc);
            // An existing Guid is returned unchanged, so repeated calls give the same value and
            // only the first call writes.
            if (TryGetGuid(dataStorage, out var guid))
            {
                return guid;
            }
            var entity = new Entity(AppContext.SchemaFactory.DocGuidSchema);
            guid = Guid.NewGuid();
            entity.Set("Guid", guid);
            // SetEntity stores the new entity on the storage, replacing any earlier entity of the
            // same schema.
            dataStorage.SetEntity(entity);
            return guid;
        }

        /// <summary>
        /// 删除文档的 Guid
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static bool DeleteGuid([NotNull] Document doc)
        {
            doc.AssertNotNull(nameof(doc));
            var dataStorage = DataStorageManager.GetDocInfoDataStorage(doc);
            if (dataStorage == null)
            {
                return false;
            }
            var ok = false;
            // Starts and commits its own transaction around the delete; ok is true only if
            // DeleteEntity reports that an entity of this schema was removed.
            using (var trans = new Transaction(doc))
            {
                trans.Start("删除文档的 Guid");
                ok = dataStorage.DeleteEntity(AppContext.SchemaFactory.DocGuidSchema);
                trans.Commit();
            }
            return ok;
        }
        #endregion

        #region 缓存记录的文档信息
        #region Revit 版本
        /// <summary>
        /// 尝试获取激活文档的 Revit 版本
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="appVersion"></param>
        /// <returns></returns>
        public static bool TryGetAppVersion([NotNull] Document doc, out string appVersion)
        {
            doc.AssertNotNull(nameof(doc));
            appVersion = null;
            var dataStorage = DataStorageManager.GetDocInfoDataStorage(doc);
            if (dataStorage == null)
            {
                return false;
            }
            return TryGetAppVersion(dataStorage, out appVersion);
        }

        /// <summary>
        /// 尝试获取激活文档的 Revit 版本
        /// </summary>
        /// <param name="dataStorage"></param>
        /// <param name="appVersion"></param>
        /// <returns></returns>
        public static bool TryGetAppVersion([NotNull] DataStorage dataStorage, out string appVersion)
        {
            dataStorage.AssertNotNull(nameof(dataStorage));
            appVersion = null;
            // Follows the same steps as TryGetGuid, reading the string field AppVersion from
            // AppVersionSchema.
            var entity = dataStorage.GetEntity(AppContext.SchemaFactory.AppVersionSchema);
            if (!entity.IsValid())
            {
                return false;
            }
            try
            {
                appVersion = entity.Get<string>("AppVersion");
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 删除激活文档记录的 Revit 版本
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static bool DeleteAppVersion([NotNull] Document doc)
        {
            doc.AssertNotNull(nameof(doc));
            var dataStorage = DataStorageManager.GetDocInfoDataStorage(doc);
            if (dataStorage == null)
            {
                return false;
            }
            var ok = false;
            // Same pattern as DeleteGuid: its own transaction, removing only the AppVersion
            // entity.
            using (var trans = new Transaction(doc))
            {
                trans.Start("删除文档的 AppVersion");
                ok = dataStorage.DeleteEntity(AppContext.SchemaFactory.AppVersionSchema);
                trans.Commit();
            }
            return ok;
        }

        /// <summary>
        /// 为激活文档记录一个的 Revit 版本
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="appVersion"></param>
        /// <returns></returns>
        public static void SetAppVersion([NotNull] Document doc, [NotNull] string appVersion)
        {
            doc.AssertNotNull(nameof(doc));
            appVersion.AssertNotNullOrEmpty(nameof(appVersion));
            // Creates the storage if absent; like CreateGuid, this write needs a transaction the
            // caller has opened.
            var dataStorage = DataStorageManager.GetDocInfoDataStorage(doc);
            if (dataStorage == null)
            {
                dataStorage = DataStorageManager.CreateDocInfoDataStorage(doc);
            }
            SetAppVersion(dataStorage, appVersion);
        }

        /// <summary>
        /// 为激活文档记录一个的 Revit 版本
        /// </summary>
        /// <param name="dataStorage"></param>
        /// <param name="appVersion"></param>
        private static void SetAppVersion([NotNull] DataStorage dataStorage, [NotNull] string appVersion)
        {
            dataStorage.AssertNotNull(nameof(dataStorage));
            appVersion.AssertNotNullOrEmpty(nameof(appVersion));
            // Nothing is written when the stored version already equals the new one ordinally. For
            // example, a stored "A" and a new "a" differ, so the whole entity is replaced.
            if (TryGetAppVersion(dataStorage, out var old) && old.OrdinalEquals(appVersion))
            {
                return;
            }
            var entity = new Entity(AppContext.SchemaFactory.AppVersionSchema);
            entity.Set("AppVersion", appVersion);
            dataStorage.SetEntity(entity);
        }
        #endregion
        #endregion
    }
}
