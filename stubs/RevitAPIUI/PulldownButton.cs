// Stand-in for the host's Autodesk.Revit.UI.PulldownButton (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    public class PulldownButton : RibbonButton
    {
        internal PulldownButton(PulldownButtonData data, Autodesk.Windows.RibbonItem item)
            : base(data, item)
        {
        }
    }
}
