// Stand-in for the host's Autodesk.Revit.UI.DockablePaneProviderData (RevitAPIUI).
using System.Windows;

namespace Autodesk.Revit.UI
{
    public class DockablePaneProviderData
    {
        // Kept as object, so that the type loads where the WPF assemblies are missing (Mono).
        private object _frameworkElement;

        public FrameworkElement FrameworkElement
        {
            get { return (FrameworkElement)_frameworkElement; }
            set { _frameworkElement = value; }
        }

        public DockablePaneState InitialState { get; set; }
    }
}
