// Stand-in for the host's Autodesk.Revit.DB.ExtensibleStorage.FieldBuilder (RevitAPI).
using System;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>
    /// Only documentation can be set on this builder. The host's FieldBuilder also takes units and
    /// a subschema GUID.
    /// </summary>
    public class FieldBuilder
    {
        internal FieldBuilder(string fieldName, Type valueType)
        {
            FieldName = fieldName;
            ValueType = valueType;
        }

        internal string FieldName { get; }

        internal Type ValueType { get; }

        internal string Documentation { get; private set; } = string.Empty;

        public FieldBuilder SetDocumentation(string documentation)
        {
            Documentation = documentation ?? string.Empty;
            return this;
        }
    }
}
