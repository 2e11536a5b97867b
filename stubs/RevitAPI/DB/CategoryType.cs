// Stand-in for the host's Autodesk.Revit.DB.CategoryType (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum CategoryType
    {
        Invalid = 0,
        Model = 1,
        Annotation = 2,
        Internal = 3,
        AnalyticalModel = 4,
    }
}
