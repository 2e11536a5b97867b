namespace RevitCommon
{
    /// <summary>
    /// Finished is the first member, so it is the value of an uninitialised PickerResult.
    /// </summary>
    public enum PickerResult
    {
        Finished,
        Cancelled,
        Failed,
        Continued,
        Undoing,
        Redoing,
        PickingAborted,
        OperationAborted,
        MultiPickingPaused
    }
}
