// Stand-in for the host's Autodesk.Revit.Attributes.JournalingMode (RevitAPI).
namespace Autodesk.Revit.Attributes
{
    public enum JournalingMode
    {
        UsingCommandData = 0,
        NoCommandData = 1
    }
}
