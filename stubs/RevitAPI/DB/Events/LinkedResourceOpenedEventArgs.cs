// Stand-in for the host's Autodesk.Revit.DB.Events.LinkedResourceOpenedEventArgs (RevitAPI).
using System;

namespace Autodesk.Revit.DB.Events
{
    public class LinkedResourceOpenedEventArgs : EventArgs
    {
    }
}
