// Stand-in for the host's Autodesk.Revit.Exceptions.ArgumentNullException (RevitAPI).
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentNullException : ArgumentException
    {
        public ArgumentNullException()
        {
        }

        public ArgumentNullException(string message)
            : base(message)
        {
        }

        public ArgumentNullException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
