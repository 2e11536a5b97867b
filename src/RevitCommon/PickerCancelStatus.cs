/*
 * Internal states a picking cancel can take; None is zero, the default value.
 */
namespace RevitCommon
{
    internal enum PickerCancelStatus
    {
        None,
        Continue,
        Undoing,
        Redoing,
        AbortPicking,
        AbortOperation,
        SwitchHostLink
    }
}
