// Stand-in for the host's UIFrameworkServices.ExternalCommandHelper (UIFramework): runs an
// add-in's ribbon command by its command id ("CustomCtrl_%CustomCtrl_%Tab%Panel%Button").
using System.Linq;
using Autodesk.Windows;

namespace UIFrameworkServices
{
    public static class ExternalCommandHelper
    {
        public static bool CanExecute(string commandId)
        {
            var button = Find(commandId);
            return button?.CommandHandler != null && button.CommandHandler.CanExecute(button);
        }

        public static void executeExternalCommand(string commandId)
        {
            var button = Find(commandId);
            if (button?.CommandHandler == null)
            {
                return;
            }

            button.CommandHandler.Execute(button);
            ComponentManager.OnItemExecuted(button);
        }

        private static RibbonButton Find(string commandId)
        {
            return ComponentManager.Ribbon.Tabs
                .SelectMany(t => t.Panels)
                .SelectMany(p => p.Source.Items)
                .OfType<RibbonButton>()
                .FirstOrDefault(b => b.Id == commandId);
        }
    }
}
