// Stand-in for the host's Autodesk.Revit.UI.Events.FormulaEditingEventArgs (RevitAPIUI).
using System;

namespace Autodesk.Revit.UI.Events
{
    public class FormulaEditingEventArgs : EventArgs
    {
    }
}
