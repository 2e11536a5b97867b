// Stand-in for the host's Autodesk.Revit.Exceptions.ArgumentException (RevitAPI).
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentException : ApplicationException
    {
        public ArgumentException()
        {
        }

        public ArgumentException(string message)
            : base(message)
        {
        }

        public ArgumentException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
