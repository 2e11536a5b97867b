// Stand-in for the host's Autodesk.Revit.DB.TemporaryViewMode (RevitAPI).
namespace Autodesk.Revit.DB
{
    public enum TemporaryViewMode
    {
        RevealHiddenElements = 1,
        TemporaryHideIsolate = 2,
        WorksharingDisplay = 3,
        RevealConstraints = 4,
        TemporaryViewProperties = 5,
    }
}
