// Stand-in for the host's Autodesk.Revit.UI.Result (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }
}
