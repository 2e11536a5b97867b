/*
 * Names pickable element categories: ducts, pipes, cable trays, conduits, wires and their
 * insulation or lining, then walls, framing, columns and masses; Undefined is zero, the default.
 */
namespace UiCommon
{
    public enum PickingCategory
    {
        Undefined,
        Duct,
        FlexDuct,
        Pipe,
        FlexPipe,
        CableTray,
        Conduit,
        Wire,
        DuctInsulation,
        PipeInsulation,
        DuctLining,
        MepAnalyticalConnection,
        Wall,
        StackWall,
        CurtainWall,
        StructuralFraming,
        Column,
        Mass
    }
}
