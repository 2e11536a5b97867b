// Stand-in for the host's Autodesk.Revit.DB.ExtensibleStorage.Field (RevitAPI): a named, typed value of a schema.
using System;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Field
    {
        internal Field(Schema schema, string fieldName, Type valueType, string documentation)
        {
            Schema = schema;
            FieldName = fieldName;
            ValueType = valueType;
            Documentation = documentation;
        }

        public Schema Schema { get; }

        public string FieldName { get; }

        public Type ValueType { get; }

        public string Documentation { get; }
    }
}
