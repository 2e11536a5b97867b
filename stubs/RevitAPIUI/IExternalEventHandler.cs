// Stand-in for the host's Autodesk.Revit.UI.IExternalEventHandler (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }
}
