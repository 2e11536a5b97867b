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

        internal Schema Schema { get; }

        internal string FieldName { get; }

        internal Type ValueType { get; }

        internal string Documentation { get; }
    }
}
