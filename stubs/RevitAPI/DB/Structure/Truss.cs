// Stand-in for the host's Autodesk.Revit.DB.Structure.Truss and Rebar (RevitAPI).
namespace Autodesk.Revit.DB.Structure
{
    public class Truss : Element
    {
        internal Truss()
        {
        }
    }

    public class Rebar : Element
    {
        internal Rebar()
        {
        }
    }
}
