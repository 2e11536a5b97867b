// Stand-in for the host's Autodesk.Revit.Attributes.RegenerationOption (RevitAPI).
namespace Autodesk.Revit.Attributes
{
    public enum RegenerationOption
    {
        Automatic = 0,
        Manual = 1
    }
}
