/*
 * Contract for a point picker: object snap types to set, and the points picked with them.
 */
using System.Collections.Generic;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;

namespace RevitCommon
{
    interface IPointPicker
    {
        ObjectSnapTypes SnapTypes { get; set; }
        List<XYZ> PickedPoints { get; }
    }


}
