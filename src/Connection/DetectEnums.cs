/*
 * Declares two either-or choices: tap or tee, and width or height.
 */
namespace Connection
{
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
