// Stand-in for the host's Autodesk.Revit.DB.ExternalDefinition (RevitAPI): a shared parameter's definition.
using System;

namespace Autodesk.Revit.DB
{
    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ParameterType parameterType, Guid guid, DefinitionGroup ownerGroup)
            : base(name, parameterType)
        {
            GUID = guid;
            OwnerGroup = ownerGroup;
            Visible = true;
            Description = string.Empty;
        }

        public Guid GUID { get; }

        internal DefinitionGroup OwnerGroup { get; }

        public bool Visible { get; internal set; }

        public string Description { get; internal set; }

        public override bool Equals(object obj)
        {
            return obj is ExternalDefinition other && other.GUID == GUID;
        }

        public override int GetHashCode()
        {
            return GUID.GetHashCode();
        }
    }
}
