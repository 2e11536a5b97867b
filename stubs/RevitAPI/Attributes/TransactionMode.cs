// Stand-in for the host's Autodesk.Revit.Attributes.TransactionMode (RevitAPI).
namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Automatic = 0,
        Manual = 1,
        ReadOnly = 2
    }
}
