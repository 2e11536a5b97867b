// Stand-in for the host's Autodesk.Revit.Exceptions.InvalidObjectException (RevitAPI).
namespace Autodesk.Revit.Exceptions
{
    public class InvalidObjectException : InvalidOperationException
    {
        public InvalidObjectException()
        {
        }

        public InvalidObjectException(string message)
            : base(message)
        {
        }

        public InvalidObjectException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
