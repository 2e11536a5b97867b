// Stand-in for the host's Autodesk.Revit.UI.IDockablePaneProvider (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }
}
