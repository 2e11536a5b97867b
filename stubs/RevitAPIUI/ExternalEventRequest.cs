// Stand-in for the host's Autodesk.Revit.UI.ExternalEventRequest (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    public enum ExternalEventRequest
    {
        Accepted = 0,
        Pending = 1,
        Denied = 2,
        TimedOut = 3
    }
}
