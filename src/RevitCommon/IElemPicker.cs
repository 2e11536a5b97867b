/*
 * Contract for an element picker: a selection filter to set, then the picked elements and their
 * references to read.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;

namespace RevitCommon
{
    interface IElemPicker
    {
        ISelectionFilter Filter { get; set; }
        List<Element> Picked { get; }
        List<Reference> PickedRefs { get; }
    }


}
