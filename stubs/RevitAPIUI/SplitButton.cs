// Stand-in for the host's Autodesk.Revit.UI.SplitButton (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    public class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData data, Autodesk.Windows.RibbonItem item)
            : base(data, item)
        {
        }
    }
}
