// Stand-in for the host's Autodesk.Revit.DB.FailureHandlingOptions (RevitAPI): how a transaction treats
// the failures it meets.
using System;

namespace Autodesk.Revit.DB
{
    public class FailureHandlingOptions : IDisposable
    {
        internal FailureHandlingOptions()
        {
        }

        public void Dispose()
        {
        }
    }
}
