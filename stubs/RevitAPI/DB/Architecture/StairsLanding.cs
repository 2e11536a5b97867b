// Stand-in for the host's Autodesk.Revit.DB.Architecture.StairsLanding (RevitAPI).
namespace Autodesk.Revit.DB.Architecture
{
    public class StairsLanding : Element
    {
        internal StairsLanding()
        {
        }
    }
}
