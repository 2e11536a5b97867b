// Stand-in for the host's Autodesk.Revit.DB.Architecture.MultistoryStairs (RevitAPI).
namespace Autodesk.Revit.DB.Architecture
{
    public class MultistoryStairs : Element
    {
        internal MultistoryStairs()
        {
        }
    }
}
