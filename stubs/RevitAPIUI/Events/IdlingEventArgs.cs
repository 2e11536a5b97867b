// Stand-in for the host's Autodesk.Revit.UI.Events.IdlingEventArgs (RevitAPIUI).
using System;

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
        /// <summary>True once a handler asked to be called again without waiting for the user.</summary>
        public bool RaiseWithoutDelay { get; private set; }

        public void SetRaiseWithoutDelay()
        {
            RaiseWithoutDelay = true;
        }
    }
}
