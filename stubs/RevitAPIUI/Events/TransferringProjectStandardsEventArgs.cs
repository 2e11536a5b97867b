// Stand-in for the host's Autodesk.Revit.UI.Events.TransferringProjectStandardsEventArgs (RevitAPIUI).
using System;

namespace Autodesk.Revit.UI.Events
{
    public class TransferringProjectStandardsEventArgs : EventArgs
    {
    }
}
