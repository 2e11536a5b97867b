// Stand-in for the host's Autodesk.Revit.DB.Floor, Ceiling, RoofBase and FootPrintRoof (RevitAPI): slab
// host objects whose extent the model holds.
namespace Autodesk.Revit.DB
{
    public class Floor : HostObject
    {
        internal Floor()
        {
        }
    }

    public class Ceiling : HostObject
    {
        internal Ceiling()
        {
        }
    }

    public class RoofBase : HostObject
    {
        internal RoofBase()
        {
        }
    }

    public class FootPrintRoof : RoofBase
    {
        internal FootPrintRoof()
        {
        }
    }
}
