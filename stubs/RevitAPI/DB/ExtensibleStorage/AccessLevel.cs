// Stand-in for the host's Autodesk.Revit.DB.ExtensibleStorage.AccessLevel (RevitAPI).
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public = 1,
        Vendor = 2,
        Application = 3
    }
}
