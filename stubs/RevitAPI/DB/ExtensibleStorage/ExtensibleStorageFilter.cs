// Stand-in for the host's Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter (RevitAPI):
// passes the elements that hold an entity of a schema.
using System;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class ExtensibleStorageFilter : ElementQuickFilter
    {
        private readonly Guid _schemaGuid;

        public ExtensibleStorageFilter(Guid schemaGuid)
            : this(schemaGuid, false)
        {
        }

        public ExtensibleStorageFilter(Guid schemaGuid, bool inverted)
            : base(inverted)
        {
            _schemaGuid = schemaGuid;
        }

        internal override bool Matches(Element element)
        {
            return element.GetEntitySchemaGuids().Contains(_schemaGuid);
        }
    }
}
