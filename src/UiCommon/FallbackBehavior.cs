/*
 * Three fallback results: an unset value, the original value, or a fallback value.
 */
namespace UiCommon
{
    public enum FallbackBehavior
    {
        ReturnUnsetValue,
        ReturnOriginalValue,
        ReturnFallbackValue
    }
}
