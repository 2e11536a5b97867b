/*
 * Options and picking states for aligning MEP curves: horizontal and vertical alignment, picking
 * workflow stages, and level-based or automatic alignment.
 */
namespace MainUi.AlignMepCurve
{
    public enum AlignHor
    {
        Center,

        Top,

        Bottom
    }

    public enum AlignVer
    {
        TopBottom,

        Top,

        Bottom
    }

    public enum AlignMepPickingStatus
    {
        NotPicking,

        PickingRefer,

        PickingMulti,

        Processing,

        Closing
    }

    public enum AlignmentMethod
    {
        RefLevel,

        Auto
    }
}
