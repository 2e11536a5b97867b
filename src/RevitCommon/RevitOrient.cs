/*
 * Six orientation names; unnumbered, they take the values 0 to 5.
 */
namespace RevitCommon
{
    public enum RevitOrient
    {
        Top,
        Bottom,
        Front,
        Back,
        Left,
        Right
    }
}
