// Stand-in for the host's Autodesk.Revit.DB.ExtensibleStorage.Schema (RevitAPI): a registered
// layout of fields; the schemas of the session are found by GUID with Lookup.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> Registered = new Dictionary<Guid, Schema>();

        private readonly List<Field> _fields = new List<Field>();

        internal Schema(Guid guid, string schemaName, string vendorId, string documentation, Guid applicationGuid,
            AccessLevel readAccessLevel, AccessLevel writeAccessLevel)
        {
            GUID = guid;
            SchemaName = schemaName;
            VendorId = vendorId;
            Documentation = documentation;
            ApplicationGUID = applicationGuid;
            ReadAccessLevel = readAccessLevel;
            WriteAccessLevel = writeAccessLevel;
        }

        /// <summary>
        /// The host's Schema exposes these values as public read-only properties. Here they are
        /// internal, so only code of this stub library can read them.
        /// </summary>
        internal Guid GUID { get; }

        internal string SchemaName { get; }

        internal string VendorId { get; }

        internal string Documentation { get; }

        internal Guid ApplicationGUID { get; }

        internal AccessLevel ReadAccessLevel { get; }

        internal AccessLevel WriteAccessLevel { get; }

        public static Schema Lookup(Guid guid)
        {
            lock (Registered)
            {
                return Registered.TryGetValue(guid, out var schema) ? schema : null;
            }
        }

        /// <summary>
        /// This is internal here. In the host, GetField is public, and ListFields also gives every
        /// field of the schema.
        /// </summary>
        internal Field GetField(string fieldName)
        {
            return _fields.FirstOrDefault(f => f.FieldName == fieldName);
        }

        internal void AddField(Field field)
        {
            _fields.Add(field);
        }

        internal static void Register(Schema schema)
        {
            lock (Registered)
            {
                if (Registered.ContainsKey(schema.GUID))
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentException("A schema with this GUID already exists.");
                }

                Registered.Add(schema.GUID, schema);
            }
        }
    }
}
