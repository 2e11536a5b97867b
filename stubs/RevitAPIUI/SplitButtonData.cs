// Stand-in for the host's Autodesk.Revit.UI.SplitButtonData (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text)
            : base(name, text)
        {
        }
    }
}
