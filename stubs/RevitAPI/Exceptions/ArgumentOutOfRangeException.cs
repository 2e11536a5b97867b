// Stand-in for the host's Autodesk.Revit.Exceptions.ArgumentOutOfRangeException (RevitAPI).
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentOutOfRangeException : ArgumentException
    {
        public ArgumentOutOfRangeException()
        {
        }

        public ArgumentOutOfRangeException(string message)
            : base(message)
        {
        }

        public ArgumentOutOfRangeException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
