// Stand-in for the host's Autodesk.Revit.Exceptions.InternalException (RevitAPI).
namespace Autodesk.Revit.Exceptions
{
    public class InternalException : ApplicationException
    {
        public InternalException()
        {
        }

        public InternalException(string message)
            : base(message)
        {
        }

        public InternalException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
