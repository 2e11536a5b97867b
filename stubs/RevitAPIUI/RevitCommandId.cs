// Stand-in for the host's Autodesk.Revit.UI.RevitCommandId (RevitAPIUI): a command by its name,
// either an add-in's ribbon button ("CustomCtrl_%CustomCtrl_%Tab%Panel%Button") or the host's own ("ID_...").
using System;
using System.Linq;
using Autodesk.Windows;

namespace Autodesk.Revit.UI
{
    public class RevitCommandId
    {
        private RevitCommandId(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static RevitCommandId LookupCommandId(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            if (name.StartsWith("ID_", StringComparison.Ordinal))
            {
                return new RevitCommandId(name);
            }

            return FindButton(name) == null ? null : new RevitCommandId(name);
        }

        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand)
        {
            var name = "ID_" + postableCommand.ToString().ToUpperInvariant();
            return new RevitCommandId(name);
        }

        /// <summary>Runs the command: an add-in's button runs its external command; the host's own have nothing to draw here.</summary>
        internal void Run()
        {
            var button = FindButton(Name);
            if (button?.CommandHandler != null)
            {
                button.CommandHandler.Execute(button);
                ComponentManager.OnItemExecuted(button);
            }
        }

        private static Autodesk.Windows.RibbonButton FindButton(string name)
        {
            return ComponentManager.Ribbon.Tabs
                .SelectMany(t => t.Panels)
                .SelectMany(p => p.Source.Items)
                .OfType<Autodesk.Windows.RibbonButton>()
                .FirstOrDefault(b => b.Id == name);
        }
    }
}
