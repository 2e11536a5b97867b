// Stand-in for the host's Autodesk.Revit.UI.ContextualHelpType (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    public enum ContextualHelpType
    {
        None = 0,
        Url = 1,
        ChmFile = 2,
        Help = 3,
        ContextId = 4
    }
}
