using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Common;
using RevitCommon;

namespace Facilities.Upgrade
{
    /// <summary>
    /// 孔洞升级器。
    /// </summary>
    public class UpgradeOpening : UpgradeBase
    {
        #region 构造函数

        /// <summary>
        /// 初始化一个 <see cref="UpgradeOpening"/> 的新实例。
        /// </summary>
        /// <param name="document">当前的项目对象。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UpgradeOpening(Document document) : base(document)
        {
        }

        #endregion

        #region 方法

        /// <summary>
        /// 执行此升级。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Upgrade()
        {
            // A document with no stored version is taken to hold 0.4.0 data, and that path returns
            // without also running the 0.5.3 migration.
            bool succeed = DocInfoManager.TryGetAppVersion(Document, out string version);
            if (!succeed)
            {
                UpgradeFrom040();
                return;
            }

            Version currentVersion = Version.Parse(version);
            if (currentVersion < new Version(0, 5, 4, 0))
            {
                UpgradeFrom053();
            }
        }

        /// <summary>
        /// 获取项目中所有孔洞实例。
        /// </summary>
        /// <param name="doc">当前项目。</param>
        /// <returns>孔洞实例列表。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IList<FamilyInstance> GetAllOpenings(Document doc)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            // Filters to fitting family instances in four categories, so the Cast below cannot
            // meet a non-FamilyInstance element.
            var collector = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                .OfCategories(
                    new List<BuiltInCategory>
                    {
                        BuiltInCategory.OST_DuctFitting,
                        BuiltInCategory.OST_PipeFitting,
                        BuiltInCategory.OST_CableTrayFitting,
                        BuiltInCategory.OST_ConduitFitting
                    });

            // Keeps only fittings that carry an entity of the current opening schema; all other
            // fittings in these categories are ignored.
            var openingInstances = collector
                .Where(e => e.ExistsSchemaGuid(AppContext.SchemaFactory.OpeningSchemaGuid))
                .Cast<FamilyInstance>()
                .ToList();

            return openingInstances;
        }

        /// <summary>
        /// 获取指定孔洞的存储信息。
        /// </summary>
        /// <param name="openingInstance">孔洞实例。</param>
        /// <returns>孔洞的存储信息。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OpeningStorageInfo GetOpeningStorageInfo(FamilyInstance openingInstance)
        {
            openingInstance.AssertNotNull(nameof(openingInstance));

            // Returns null when the instance has no valid current-schema entity, so callers must
            // check the result before use.
            Entity entity = openingInstance.GetEntity(AppContext.SchemaFactory.OpeningSchema);
            if (entity == null || !entity.IsValid())
            {
                return null;
            }

            var info = new OpeningStorageInfo
            {
                HostInstanceUniqueId = entity.Get<string>(Fields.HostInstanceUniqueId),
                HostUniqueId = entity.Get<string>(Fields.HostUniqueId),
                PipeInstanceUniqueId = entity.Get<string>(Fields.PipeInstanceUniqueId),
                PipeUniqueId = entity.Get<string>(Fields.PipeUniqueId),
                Insulation = entity.Get<bool>(Fields.Insulation),
                Orthogonal = entity.Get<bool>(Fields.Orthogonal)
            };
            return info;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Builds a current-schema entity from all six info fields. Each field name must exist in
        /// OpeningSchema with a matching type for Set to accept it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Entity StorageInfoToEntity(OpeningStorageInfo storageInfo)
        {
            storageInfo.AssertNotNull(nameof(storageInfo));

            var entity = new Entity(AppContext.SchemaFactory.OpeningSchema);
            entity.Set(Fields.PipeInstanceUniqueId, storageInfo.PipeInstanceUniqueId);
            entity.Set(Fields.PipeUniqueId, storageInfo.PipeUniqueId);
            entity.Set(Fields.Insulation, storageInfo.Insulation);
            entity.Set(Fields.Orthogonal, storageInfo.Orthogonal);
            entity.Set(Fields.HostInstanceUniqueId, storageInfo.HostInstanceUniqueId);
            entity.Set(Fields.HostUniqueId, storageInfo.HostUniqueId);

            return entity;
        }

        /// <summary>
        /// Field names shared by the current schema and the 0.5.3 schema. The 0.5.3 schema declares
        /// the same strings for five of these names, but not Orthogonal.
        /// </summary>
        private static class Fields
        {
            public const string PipeInstanceUniqueId = "PipeInstanceUniqueId";
            public const string PipeUniqueId = "PipeUniqueId";
            public const string Insulation = "Insulation";
            public const string Orthogonal = "Orthogonal";
            public const string HostInstanceUniqueId = "HostInstanceUniqueId";
            public const string HostUniqueId = "HostUniqueId";
        }

        /// <summary>
        /// Static initializers run in textual order, so this GUID is set before
        /// CreateOldOpeningSchema040 reads it on the next line.
        /// </summary>
        private static readonly Guid OldOpeningSchemaGuid040 = new Guid("A548A2C6-8B37-4909-BB77-F91D0F8C6983");
        /// <summary>
        /// The old schema object is needed both to read the old entity and to delete it from each
        /// instance.
        /// </summary>
        private static readonly Schema OldOpeningSchema040 = CreateOldOpeningSchema040();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpgradeFrom040()
        {
            // The list is gathered before the transaction opens and is only read inside it.
            var openingInstances = GetOldOpenings040(Document);

            // If any call inside throws, the transaction is disposed without Commit, which rolls
            // back every instance changed so far.
            using (var tx = new Transaction(Document))
            {
                tx.Start("洞口升级");

                foreach (FamilyInstance instance in openingInstances)
                {
                    OpeningStorageInfo_040 oldInfo = GetOpeningStorageInfo040(instance);
                    OpeningStorageInfo newInfo = GetNewStorageInfo040(oldInfo);
                    // Instances whose old record is unreadable, or whose host or pipe no longer
                    // exists, keep their old entity untouched.
                    if (newInfo != null)
                    {
                        Entity newEntity = StorageInfoToEntity(newInfo);
                        // The new entity is attached before the old one is removed.
                        instance.SetEntity(newEntity);
                        instance.DeleteEntity(OldOpeningSchema040);
                    }
                }

                tx.Commit();
            }
        }

        /// <summary>
        /// Rebuilds the 0.4.0 schema definition so its stored entities can be opened. Vendor access
        /// limits reads and writes to add-ins with this vendor id, and the field names and types
        /// must match what was stored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Schema CreateOldOpeningSchema040()
        {
            var builder = new SchemaBuilder(OldOpeningSchemaGuid040);
            builder.SetReadAccessLevel(AccessLevel.Vendor);
            builder.SetWriteAccessLevel(AccessLevel.Vendor);
            builder.SetVendorId("ZENRITIA");
            builder.SetSchemaName("NaiveOpeningExtensibleStorage");
            builder.SetDocumentation("标识生成的孔洞或套管信息");
            builder.SetApplicationGUID(AppContext.Global.AppGuid);

            // Fields in 0.4.0 held ElementIds, which only resolve inside the same document, unlike
            // the UniqueId strings used later.
            FieldBuilder fBuilder = builder.AddSimpleField("HostId", typeof(ElementId));
            fBuilder.SetDocumentation("宿主构件的 ID");
            fBuilder = builder.AddSimpleField("PipeId", typeof(ElementId));
            fBuilder.SetDocumentation("管线构件的 ID");
            fBuilder = builder.AddSimpleField("Insulation", typeof(bool));
            fBuilder.SetDocumentation("管线构件是否包含隔热层");

            return builder.Finish();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static OpeningStorageInfo_040 GetOpeningStorageInfo040(FamilyInstance openingInstance)
        {
            openingInstance.AssertNotNull(nameof(openingInstance));

            // Returns null when no valid 0.4.0 entity is present; UpgradeFrom040 then skips the
            // instance because the mapping also yields null.
            Entity entity = openingInstance.GetEntity(OldOpeningSchema040);
            if (entity == null || !entity.IsValid())
            {
                return null;
            }

            var info = new OpeningStorageInfo_040
            {
                HostId = entity.Get<ElementId>("HostId"),
                PipeId = entity.Get<ElementId>("PipeId"),
                Insulation = entity.Get<bool>("Insulation")
            };
            return info;
        }

        /// <summary>
        /// Turns stored ElementIds into UniqueIds by looking up each element in this document. It
        /// returns null if either the host or the pipe has been deleted, since no UniqueId can be
        /// taken from a missing element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private OpeningStorageInfo GetNewStorageInfo040(OpeningStorageInfo_040 oldInfo)
        {
            if (oldInfo == null)
            {
                return null;
            }

            Element host = Document.GetElement(oldInfo.HostId);
            if (host == null)
            {
                return null;
            }

            Element pipe = Document.GetElement(oldInfo.PipeId);
            if (pipe == null)
            {
                return null;
            }

            // Both link UniqueIds are set to empty, because 0.4.0 recorded only elements looked up
            // in this document. Orthogonal defaults to true, since 0.4.0 had no such field.
            var newInfo = new OpeningStorageInfo
            {
                HostInstanceUniqueId = string.Empty,
                HostUniqueId = host.UniqueId,
                PipeInstanceUniqueId = string.Empty,
                PipeUniqueId = pipe.UniqueId,
                Insulation = oldInfo.Insulation,
                Orthogonal = true
            };

            return newInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IList<FamilyInstance> GetOldOpenings040(Document doc)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            // Uses the same category filter as GetAllOpenings, but matches the 0.4.0 GUID instead
            // of the current one.
            var collector = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                .OfCategories(
                    new List<BuiltInCategory>
                    {
                        BuiltInCategory.OST_DuctFitting,
                        BuiltInCategory.OST_PipeFitting,
                        BuiltInCategory.OST_CableTrayFitting,
                        BuiltInCategory.OST_ConduitFitting
                    });

            var openingInstances = collector
                .Where(e => e.ExistsSchemaGuid(OldOpeningSchemaGuid040))
                .Cast<FamilyInstance>()
                .ToList();

            return openingInstances;
        }

        /// <summary>
        /// Declared before OldOpeningSchema053 so the GUID is assigned before
        /// CreateOldOpeningSchema053 runs during static initialization.
        /// </summary>
        private static readonly Guid OldOpeningSchemaGuid053 = new Guid("1F8AC8C2-D8ED-4530-89F2-E1EDB3941103");
        private static readonly Schema OldOpeningSchema053 = CreateOldOpeningSchema053();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpgradeFrom053()
        {
            var openingInstances = GetOldOpenings053(Document);

            // One transaction covers all instances; an exception before Commit rolls back all of
            // them together.
            using (var tx = new Transaction(Document))
            {
                tx.Start("洞口升级");

                foreach (FamilyInstance instance in openingInstances)
                {
                    OpeningStorageInfo_053 oldInfo = GetOpeningStorageInfo053(instance);
                    OpeningStorageInfo newInfo = GetNewStorageInfo053(oldInfo);
                    if (newInfo != null)
                    {
                        Entity newEntity = StorageInfoToEntity(newInfo);
                        // Here the old entity is removed before the new one is set. This is the
                        // reverse of the 0.4.0 path, and both steps sit in the same transaction.
                        instance.DeleteEntity(OldOpeningSchema053);
                        instance.SetEntity(newEntity);
                    }
                }

                tx.Commit();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Schema CreateOldOpeningSchema053()
        {
            // Rebuilds the 0.5.3 schema definition. Its five string and bool field names equal the
            // Fields constants, so reads below can use those constants.
            var builder = new SchemaBuilder(OldOpeningSchemaGuid053);
            builder.SetReadAccessLevel(AccessLevel.Vendor);
            builder.SetWriteAccessLevel(AccessLevel.Vendor);
            builder.SetVendorId("ZENRITIA");
            builder.SetSchemaName("OpeningSchema");
            builder.SetDocumentation("标识应用程序版本。");
            builder.SetApplicationGUID(AppContext.Global.AppGuid);

            FieldBuilder fBuilder = builder.AddSimpleField("HostInstanceUniqueId", typeof(string));
            fBuilder.SetDocumentation("管线构件所在链接文件的 UniqueId。");
            fBuilder = builder.AddSimpleField("HostUniqueId", typeof(string));
            fBuilder.SetDocumentation("宿主构件的 UniqueId。");
            fBuilder = builder.AddSimpleField("PipeInstanceUniqueId", typeof(string));
            fBuilder.SetDocumentation("管线构件所在链接文件的 UniqueId。");
            fBuilder = builder.AddSimpleField("PipeUniqueId", typeof(string));
            fBuilder.SetDocumentation("管线构件的 UniqueId。");
            fBuilder = builder.AddSimpleField("Insulation", typeof(bool));
            fBuilder.SetDocumentation("管线构件是否包含隔热层。");
            
            return builder.Finish();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static OpeningStorageInfo_053 GetOpeningStorageInfo053(FamilyInstance openingInstance)
        {
            openingInstance.AssertNotNull(nameof(openingInstance));

            // Returns null when no valid 0.5.3 entity is present, which makes UpgradeFrom053 leave
            // that instance as it is.
            Entity entity = openingInstance.GetEntity(OldOpeningSchema053);
            if (entity == null || !entity.IsValid())
            {
                return null;
            }

            var info = new OpeningStorageInfo_053
            {
                HostInstanceUniqueId = entity.Get<string>(Fields.HostInstanceUniqueId),
                HostUniqueId = entity.Get<string>(Fields.HostUniqueId),
                PipeInstanceUniqueId = entity.Get<string>(Fields.PipeInstanceUniqueId),
                PipeUniqueId = entity.Get<string>(Fields.PipeUniqueId),
                Insulation = entity.Get<bool>(Fields.Insulation)
            };
            return info;
        }

        /// <summary>
        /// Copies all five stored values unchanged and adds Orthogonal as true, since 0.5.3 records
        /// have no such field. The only null result comes from a null input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private OpeningStorageInfo GetNewStorageInfo053(OpeningStorageInfo_053 oldInfo)
        {
            if (oldInfo == null)
            {
                return null;
            }

            var newInfo = new OpeningStorageInfo
            {
                HostInstanceUniqueId = oldInfo.HostInstanceUniqueId,
                HostUniqueId = oldInfo.HostUniqueId,
                PipeInstanceUniqueId = oldInfo.PipeInstanceUniqueId,
                PipeUniqueId = oldInfo.PipeUniqueId,
                Insulation = oldInfo.Insulation,
                Orthogonal = true
            };

            return newInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IList<FamilyInstance> GetOldOpenings053(Document doc)
        {
            doc.AssertNotNullAndValid(nameof(doc));

            // Uses the same four categories as the other collectors, matching the 0.5.3 GUID.
            var collector = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilyInstance))
                .OfCategories(
                    new List<BuiltInCategory>
                    {
                        BuiltInCategory.OST_DuctFitting,
                        BuiltInCategory.OST_PipeFitting,
                        BuiltInCategory.OST_CableTrayFitting,
                        BuiltInCategory.OST_ConduitFitting
                    });

            var openingInstances = collector
                .Where(e => e.ExistsSchemaGuid(OldOpeningSchemaGuid053))
                .Cast<FamilyInstance>()
                .ToList();

            return openingInstances;
        }
        #endregion
    }

    /// <summary>孔洞的存储信息。</summary>
    public class OpeningStorageInfo
    {
        /// <summary>管线所在链接文件的 UniqueId。</summary>
        public string HostInstanceUniqueId { get; set; }

        /// <summary>宿主构件的 UniqueId。</summary>
        public string HostUniqueId { get; set; }

        /// <summary>管线所在链接文件的 UniqueId。</summary>
        public string PipeInstanceUniqueId { get; set; }

        /// <summary>管线构件的 UniqueId。</summary>
        public string PipeUniqueId { get; set; }

        /// <summary>管线构件的隔热层。</summary>
        public bool Insulation { get; set; }

        /// <summary>指示孔洞是否为直孔洞。若为 <c>true</c>，则为直孔洞，否则为斜孔洞。</summary>
        public bool Orthogonal { get; set; }
    }

    /// <summary>
    /// Plain holder for a 0.4.0 record as read by GetOpeningStorageInfo040.
    /// </summary>
    internal class OpeningStorageInfo_040
    {
        /// <summary>
        /// Resolved against the current document in GetNewStorageInfo040; an id with no element
        /// drops the record from migration.
        /// </summary>
        public ElementId HostId { get; set; }

        public ElementId PipeId { get; set; }

        public bool Insulation { get; set; }
    }
}
