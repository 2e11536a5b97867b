// Stand-in for the host's Autodesk.Revit.Exceptions.ApplicationException (RevitAPI).
namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException()
        {
        }

        public ApplicationException(string message)
            : base(message)
        {
        }

        public ApplicationException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
