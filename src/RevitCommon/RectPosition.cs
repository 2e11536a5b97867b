/*
 * Names a rectangle's centre, its four sides by axis extreme, and its four corners as pairs of
 * those extremes.
 */
namespace RevitCommon
{
    public enum RectPosition
    {
        Center,
        MinX,
        MaxX,
        MinY,
        MaxY,
        MinX_MinY,
        MinX_MaxY,
        MaxX_MinY,
        MaxX_MaxY
    }
}
