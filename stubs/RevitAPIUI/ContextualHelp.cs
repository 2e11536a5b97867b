// Stand-in for the host's Autodesk.Revit.UI.ContextualHelp (RevitAPIUI).
namespace Autodesk.Revit.UI
{
    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; set; }

        public string HelpPath { get; set; }

        public string HelpTopicUrl { get; set; }
    }
}
