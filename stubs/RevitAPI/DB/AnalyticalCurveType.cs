// Stand-in for the host's Autodesk.Revit.DB.AnalyticalCurveType (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum AnalyticalCurveType
    {
        RawCurves = 0,
        ActiveCurves = 1,
        ApproximatedCurves = 2,
        RigidLinkHead = 3,
        RigidLinkTail = 4,
        BaseCurve = 5,
    }
}
