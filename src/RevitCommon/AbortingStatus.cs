/*
 * Internal four-state status: none, continue, abort the picking, or abort the whole operation.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Exceptions;

namespace RevitCommon
{
    internal enum AbortingStatus
    {
        None,
        Continue,
        AbortPicking,
        AbortOperation
    }



}
