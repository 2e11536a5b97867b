/*
 * Three answers to a duplicate: overwrite it, keep both, or cancel.
 */
namespace UiCommon
{
    public enum DuplicatedOperation
    {
        Overwrite,
        KeepBoth,
        Cancel
    }
}
