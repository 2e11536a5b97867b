/*
 * Exceptions for a failed MEP fitting insertion; the sealed cable tray variant defaults to a
 * message telling the user to check the cable trays' posture.
 */
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    public class FailedInsertMepFittingException : NaiveException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FailedInsertMepFittingException(string msg = "") : base(msg)
        {
        }
        /// <summary>
        /// Takes the inner exception's message as its own and keeps the inner exception.
        /// </summary>
        public FailedInsertMepFittingException(System.Exception innerEx) : base(innerEx.Message, innerEx) { }
    }

    public sealed class FailedInsertCableTrayFittingException : FailedInsertMepFittingException
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FailedInsertCableTrayFittingException(string msg = @"failed to insert tee fitting, if you are connecting CableTray, please check the posture of cable trays") : base(msg)
        {}
    }
}
