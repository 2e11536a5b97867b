// Stand-in's own part of the host (not an API type): what a ribbon push button runs when it is
// pressed: it checks the button's availability class, then creates its external command and calls
// Execute with the session's UIApplication and active view, as the host does.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    internal sealed class ExternalCommandHandler : ICommand
    {
        private readonly PushButton _button;

        public ExternalCommandHandler(PushButton button)
        {
            _button = button;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            var uiApp = UIApplication.Session;
            if (uiApp == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(_button.AvailabilityClassName))
            {
                return uiApp.ActiveUIDocument != null;
            }

            var availability = (IExternalCommandAvailability)Create(_button.AvailabilityClassName);
            var categories = new CategorySet();
            var uiDoc = uiApp.ActiveUIDocument;
            if (uiDoc != null)
            {
                foreach (var id in uiDoc.Selection.GetElementIds())
                {
                    var category = uiDoc.Document.GetElement(id)?.Category;
                    if (category != null)
                    {
                        categories.Insert(category);
                    }
                }
            }

            return availability.IsCommandAvailable(uiApp, categories);
        }

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                Console.WriteLine("[Command] " + _button.Name + ": not available now");
                return;
            }

            var uiApp = UIApplication.Session;
            var data = new ExternalCommandData(uiApp, uiApp.ActiveUIDocument?.ActiveView);
            var command = (IExternalCommand)Create(_button.ClassName);
            var message = string.Empty;
            Result result;
            try
            {
                result = command.Execute(data, ref message, new ElementSet());
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // As the host does, a pick the user cancelled ends the command as cancelled.
                result = Result.Cancelled;
            }
            catch (Exception e)
            {
                // As the host does, a command that throws has failed; its message is reported.
                result = Result.Failed;
                message = e.GetType().Name + ": " + e.Message;
            }

            Console.WriteLine("[Command] " + _button.Name + ": " + result
                + (string.IsNullOrEmpty(message) ? string.Empty : " (" + message + ")"));
        }

        /// <summary>Creates an instance of a class of the button's assembly, the loaded one if it is loaded.</summary>
        private object Create(string className)
        {
            var assemblyName = Path.GetFileNameWithoutExtension(_button.AssemblyName ?? string.Empty);
            var assembly = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => string.Equals(a.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase))
                ?? Assembly.LoadFrom(_button.AssemblyName);
            var type = assembly.GetType(className, true);
            return Activator.CreateInstance(type);
        }
    }
}
