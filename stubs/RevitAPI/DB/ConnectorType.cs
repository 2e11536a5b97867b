// Stand-in for the host's Autodesk.Revit.DB.ConnectorType (RevitAPI).
using System;

namespace Autodesk.Revit.DB
{
    [Flags]
    public enum ConnectorType
    {
        Invalid = 0,
        End = 1,
        Curve = 2,
        Physical = End | Curve,
        Reference = 4,
        NodeReference = 8,
        MasterSurface = 16,
        Logical = 32,
        BlankEnd = 64,
        AllRefs = Physical | Reference | NodeReference | MasterSurface | BlankEnd,
        AllModes = AllRefs | Logical
    }
}
