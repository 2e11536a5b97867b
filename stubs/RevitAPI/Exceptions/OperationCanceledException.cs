// Stand-in for the host's Autodesk.Revit.Exceptions.OperationCanceledException (RevitAPI).
namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException()
        {
        }

        public OperationCanceledException(string message)
            : base(message)
        {
        }

        public OperationCanceledException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
