// Stand-in for the host's Autodesk.Revit.DB.Electrical.Wire (RevitAPI).
namespace Autodesk.Revit.DB.Electrical
{
    public class Wire : MEPCurve
    {
        internal Wire()
        {
        }

        internal override Domain ConnectorDomain => Domain.DomainElectrical;
    }
}
