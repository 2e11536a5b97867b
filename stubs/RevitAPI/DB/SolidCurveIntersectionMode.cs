// Stand-in for the host's Autodesk.Revit.DB.SolidCurveIntersectionMode (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum SolidCurveIntersectionMode
    {
        CurveSegmentsInside = 0,
        CurveSegmentsOutside = 1,
    }
}
