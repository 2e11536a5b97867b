// Stand-in for the host's Autodesk.Revit.DB.Mechanical.MechanicalSystemType (RevitAPI).
namespace Autodesk.Revit.DB.Mechanical
{
    public class MechanicalSystemType : MEPSystemType
    {
        internal MechanicalSystemType()
        {
        }
    }
}
