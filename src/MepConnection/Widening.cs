/*
 * Option enums: length or net-distance dimensioning, net-distance measuring mode, tap or tee, and
 * width or height.
 */
namespace MepConnection
{
    public enum DimensionMode
    {
        Length,

        NetDistance
    }

    public enum NetDistDimMode
    {
        Closest,

        Horizontal,

        FootPoint
    }

    public enum TapOrTee
    {
        Tap,

        Tee
    }

    public enum WidthOrHeight
    {
        Width,

        Height
    }
}
