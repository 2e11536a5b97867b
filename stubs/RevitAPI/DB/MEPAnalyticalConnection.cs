// Stand-in for the host's Autodesk.Revit.DB.MEPAnalyticalConnection (RevitAPI): an analytical link between
// MEP elements.
namespace Autodesk.Revit.DB
{
    public class MEPAnalyticalConnection : Element
    {
        internal MEPAnalyticalConnection()
        {
        }
    }
}
