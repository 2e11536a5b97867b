// Stand-in for the host's Autodesk.Revit.DB.SolidCurveIntersectionOptions (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class SolidCurveIntersectionOptions : APIObject
    {
        public SolidCurveIntersectionMode ResultType { get; set; } = SolidCurveIntersectionMode.CurveSegmentsInside;
    }
}
