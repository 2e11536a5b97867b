/*
 * Holds two optional error messages for a rule record and joins them into one combined message on
 * demand.
 */
using System.Linq;
using System.Text;
using Common;
using System.Runtime.CompilerServices;

namespace Detection
{
    public class RuleRecordErrorInfo
    {
        public string RepetitiveMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        public string KindInvalidMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
         
        /// <summary>
        /// The combined text is rebuilt on every read and never stored, so it reflects the current
        /// values of both messages.
        /// </summary>
        public string TotalMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                StringBuilder builder = new StringBuilder();
                // The repetitive message is appended before the kind-invalid one, with no
                // separator, so "A" and "B" give "AB".
                if (!RepetitiveMessage.IsNullOrEmpty())
                {
                    builder.Append(RepetitiveMessage); 
                }
                if (!KindInvalidMessage.IsNullOrEmpty())
                {
                    builder.Append(KindInvalidMessage);
                }
                // Returns an empty string, not null, when both parts are skipped.
                return builder.ToString();
            } 
        } 
    }
}
