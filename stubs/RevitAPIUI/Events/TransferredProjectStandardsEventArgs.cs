// Stand-in for the host's Autodesk.Revit.UI.Events.TransferredProjectStandardsEventArgs (RevitAPIUI).
using System;

namespace Autodesk.Revit.UI.Events
{
    public class TransferredProjectStandardsEventArgs : EventArgs
    {
    }
}
