/*
 * Revit external event handler that, when raised, only shows a task dialog titled with its own
 * name.
 */
using Autodesk.Revit.UI;

namespace Detection
{
    public class DetectHandler : IExternalEventHandler
    {
        public void Execute(UIApplication app)
        {
            RevitCommon.Util.ShowTaskDialog("DetectHandler", "");
            return;
        }

        public string GetName()
        {
            return "DetectHandler";
        }
    }
}
