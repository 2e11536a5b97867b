// Stand-in for the host's Autodesk.Revit.DB.Events.LinkedResourceOpeningEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class LinkedResourceOpeningEventArgs : EventArgs
    {
    }
}
