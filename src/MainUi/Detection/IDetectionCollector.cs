/*
 * Two EventArgs types, AutoBeginningEventArgs and AutoEndedEventArgs, each carry a Revit Document
 * in a settable Doc property filled by the constructor.
 */
using System;
using Autodesk.Revit.DB;

namespace MainUi.Detection
{
    public class AutoBeginningEventArgs : EventArgs
    {

        public AutoBeginningEventArgs(Document doc)
        {
            this.Doc = doc;
        }

        public Document Doc { get; set; }
    }

    public class AutoEndedEventArgs : EventArgs
    {

        public AutoEndedEventArgs(Document doc)
        {
            this.Doc = doc;
        }

        public Document Doc { get; set; }
    }
}
