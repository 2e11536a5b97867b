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
        MultiPickingPaused,
        // Other names of Finished, as the callers name a picking that ended with a result.
        Succeeded = Finished,
        Success = Finished,
        Done = Finished
    }
}
