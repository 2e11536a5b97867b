/*
 * Revit external event handler that, when raised, only shows a task dialog titled with its own
 * name.
 */
using Autodesk.Revit.UI;

namespace Detection
{
    public class ClearResultHandler : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            RevitCommon.Util.ShowTaskDialog("ClearResultHandler", "");
        }

        public string GetName()
        {
            return "ClearResultHandler";
        }
    }
}
