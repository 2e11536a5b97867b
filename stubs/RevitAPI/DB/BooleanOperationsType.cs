// Stand-in for the host's Autodesk.Revit.DB.BooleanOperationsType (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum BooleanOperationsType
    {
        Union = 0,
        Difference = 1,
        Intersect = 2,
    }
}
