/*
 * Keeps one GUID per name in a document. Each GUID is stored in a DataStorage element whose Name
 * is that name and whose entity, under one fixed extensible storage schema, holds a single Guid
 * field. GetGuid finds the element through GetDataStorage and reads the field. When asked, it
 * instead creates the element with a fresh random GUID in its own transaction. The schema is
 * looked up by its fixed GUID and is built only on the creating path.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Common;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    internal static class NamedGuidStorage
    {
        /// <summary>
        /// Returns true with the stored or newly made GUID. Returns false, with guid left as
        /// Guid.Empty, when nothing is stored and create is false, or when the storage found
        /// carries no valid entity. A second call for the same name returns the GUID made by the
        /// first.
        /// </summary>
        internal static bool GetGuid(Document doc, string name, out Guid guid, bool create)
        {
            doc.AssertNotNull(nameof(doc));

            guid = Guid.Empty;
            var ds = GetDataStorage(doc, name);
            if (ds is null)
            {
                if (create)
                {
                    // The transaction is committed before returning, so the new storage is already
                    // part of the document when the caller reads the GUID.
                    using (var trans = new Transaction(doc))
                    {
                        trans.Start($"创建名称为“{name}”的 Guid");
                        ds = DataStorage.Create(doc);
                        ds.Name = name;
                        var entity = new Entity(GuidSchema.Value(true));
                        entity.Set<Guid>("Guid", guid = Guid.NewGuid());
                        ds.SetEntity(entity);
                        trans.Commit();
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            var entity2 = ds.GetEntity(GuidSchema.Value(false));
            if (entity2.IsValid())
            {
                guid = entity2.Get<Guid>("Guid");
                return true;
            }
            return false;
        }

        internal static DataStorage GetDataStorage(Document doc, string name)
        {
            // Only DataStorage elements that hold an entity of this schema are considered. The
            // name match is case-sensitive and ordinal, the first hit wins, and the result is null
            // when nothing matches.
            var filter = new ExtensibleStorageFilter(GuidSchema.Guid);
            var result = new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .WherePasses(filter)
                .FirstOrDefault(x => name.Equals(x.Name)) as DataStorage;
            return result;
        }

        private static class GuidSchema
        {
            internal static readonly Guid Guid = new Guid("48ABFCBE-1DC7-4E30-B510-9326E6FC83AD");

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Schema Value(bool create = true)
            {
                // Lookup gives null when the schema isn't registered in the session. With create
                // false, that null is returned as is.
                var schema = Schema.Lookup(Guid);
                if (create && schema is null)
                {
                    var builder = new SchemaBuilder(Guid);
                    builder.SetSchemaName(nameof(NamedGuidStorage));
                    builder.AddSimpleField("Guid", typeof(Guid));
                    schema = builder.Finish();
                }
                return schema;
            }
        }
    }
}
