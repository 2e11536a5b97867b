// Stand-in for the host's Autodesk.Revit.UI.PulldownButtonData (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text)
            : base(name, text)
        {
        }
    }
}
