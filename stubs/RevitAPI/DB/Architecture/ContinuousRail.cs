// Stand-in for the host's Autodesk.Revit.DB.Architecture.ContinuousRail (RevitAPI).
namespace Autodesk.Revit.DB.Architecture
{
    public class ContinuousRail : Element
    {
        internal ContinuousRail()
        {
        }
    }
}
