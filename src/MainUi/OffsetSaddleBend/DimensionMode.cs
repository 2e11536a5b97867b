/*
 * Chooses whether a dimension value is taken as a length or a net distance.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace MainUi.OffsetSaddleBend
{

    public enum DimensionMode
    {
        Length,
        NetDistance
    }


}
