// Stand-in for the host's Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder (RevitAPI): collects a
// schema's settings and simple fields; Finish registers the schema in the session.
using System;
using System.Collections.Generic;
using System.Linq;
using ArgumentException = Autodesk.Revit.Exceptions.ArgumentException;
using ArgumentNullException = Autodesk.Revit.Exceptions.ArgumentNullException;
using InvalidOperationException = Autodesk.Revit.Exceptions.InvalidOperationException;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class SchemaBuilder
    {
        /// <summary>The value types a simple field may hold.</summary>
        private static readonly Type[] SimpleTypes =
        {
            typeof(bool), typeof(short), typeof(int), typeof(float), typeof(double), typeof(string),
            typeof(Guid), typeof(ElementId), typeof(XYZ), typeof(UV), typeof(Entity)
        };

        private readonly Guid _guid;
        private readonly List<FieldBuilder> _fields = new List<FieldBuilder>();
        private AccessLevel _readAccess = AccessLevel.Public;
        private AccessLevel _writeAccess = AccessLevel.Public;
        private string _vendorId = string.Empty;
        private string _schemaName = string.Empty;
        private string _documentation = string.Empty;
        private Guid _applicationGuid = Guid.Empty;
        private bool _finished;

        public SchemaBuilder(Guid guid)
        {
            if (Schema.Lookup(guid) != null)
            {
                throw new ArgumentException("A schema with this GUID already exists.");
            }

            _guid = guid;
        }

        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel)
        {
            _readAccess = readAccessLevel;
            return this;
        }

        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel)
        {
            _writeAccess = writeAccessLevel;
            return this;
        }

        public SchemaBuilder SetVendorId(string vendorId)
        {
            _vendorId = vendorId ?? string.Empty;
            return this;
        }

        /// <summary>
        /// This stub refuses only a null or empty name. The host also refuses a name that
        /// SchemaBuilder.AcceptableName rejects.
        /// </summary>
        public SchemaBuilder SetSchemaName(string schemaName)
        {
            if (string.IsNullOrEmpty(schemaName))
            {
                throw new ArgumentException("The schema name is empty.");
            }

            _schemaName = schemaName;
            return this;
        }

        public SchemaBuilder SetDocumentation(string documentation)
        {
            _documentation = documentation ?? string.Empty;
            return this;
        }

        public SchemaBuilder SetApplicationGUID(Guid applicationGUID)
        {
            _applicationGuid = applicationGUID;
            return this;
        }

        /// <summary>
        /// This builder has only simple fields, and it checks only for empty and repeated names.
        /// The host's builder also adds array and map fields, and it applies the same
        /// acceptable-name rule to field names.
        /// </summary>
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            if (string.IsNullOrEmpty(fieldName) || _fields.Any(f => f.FieldName == fieldName))
            {
                throw new ArgumentException("The field name is empty or already used: " + fieldName);
            }

            if (!SimpleTypes.Contains(fieldType))
            {
                throw new ArgumentException("The type cannot be held by a simple field: " + fieldType);
            }

            var field = new FieldBuilder(fieldName, fieldType);
            _fields.Add(field);
            return field;
        }

        public Schema Finish()
        {
            if (_finished)
            {
                throw new InvalidOperationException("The schema was already finished.");
            }

            if (string.IsNullOrEmpty(_schemaName))
            {
                throw new InvalidOperationException("The schema has no name.");
            }

            _finished = true;
            var schema = new Schema(_guid, _schemaName, _vendorId, _documentation, _applicationGuid, _readAccess, _writeAccess);
            foreach (var field in _fields)
            {
                schema.AddField(new Field(schema, field.FieldName, field.ValueType, field.Documentation));
            }

            Schema.Register(schema);
            return schema;
        }
    }
}
