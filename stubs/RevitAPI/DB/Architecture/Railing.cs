// Stand-in for the host's Autodesk.Revit.DB.Architecture.Railing (RevitAPI).
namespace Autodesk.Revit.DB.Architecture
{
    public class Railing : Element
    {
        internal Railing()
        {
        }
    }
}
