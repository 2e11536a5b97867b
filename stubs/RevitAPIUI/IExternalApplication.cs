// Stand-in for the host's Autodesk.Revit.UI.IExternalApplication (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }
}
