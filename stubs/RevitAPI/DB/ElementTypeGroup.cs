// Stand-in for the host's Autodesk.Revit.DB.ElementTypeGroup (RevitAPI): the groups of element types that
// have a document default.
namespace Autodesk.Revit.DB
{
    public enum ElementTypeGroup
    {
        ViewType3D = 0,
        ViewTypeFloorPlan = 1,
        ViewTypeSection = 2,
    }
}
