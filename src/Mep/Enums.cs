/*
 * Labels four corner points and four side lines by front, back, left and right.
 */
namespace Mep
{
    enum ProjCornerPoint
    {
        LeftFront,
        RightFront,
        LeftBack,
        RightBack,
    }
    enum ProjSideLine
    {
        Front,
        Back,
        Left,
        Right,
    }








}
