/*
 * Enums for detection shape kinds, rectangle reference positions, and the kinds of run an opening
 * can be made for.
 */
using Autodesk.Revit.DB;

namespace RevitCommon
{
    public enum ColliderType
    {
        None = 0,
        Line = 1,
        Rectangular = 1 << 1,
        Round = 1 << 2,
        Oval = 1 << 3,
        Solids = 1 << 4,
        NotSolids = Line | Rectangular | Round | Oval,
        All = Line | NotSolids | Solids
    }

    public enum Rectangle3DPosition
    {
        Center,
        MinX,
        MaxX,
        MinY,
        MaxY,
        MinX_MinY,
        MinX_MaxY,
        MaxX_MinY,
        MaxX_MaxY,
    };


    public enum OpeningPipeType
    {
        None,
        RectDuct,
        RoundDuct,
        Pipe,
        CableTray,
        Conduit
    }
}
