// Stand-in for the host's Autodesk.Revit.UI.ExternalCommandData (RevitAPIUI): what the host
// hands a command; the host builds it with the session's UIApplication and the active view.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application, View view)
        {
            Application = application;
            View = view;
        }

        public UIApplication Application { get; set; }

        public View View { get; set; }
    }
}
