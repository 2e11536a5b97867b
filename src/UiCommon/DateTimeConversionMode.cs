/*
 * Chooses between converting a date-time value and only setting its kind.
 */
namespace UiCommon
{
    public enum DateTimeConversionMode
    {
        DoConversion,
        SpecifyKindOnly
    }
}
