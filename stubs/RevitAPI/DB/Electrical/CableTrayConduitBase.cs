// Stand-in for the host's Autodesk.Revit.DB.Electrical.CableTrayConduitBase (RevitAPI).
namespace Autodesk.Revit.DB.Electrical
{
    public class CableTrayConduitBase : MEPCurve
    {
        internal CableTrayConduitBase()
        {
        }

        internal override Domain ConnectorDomain => Domain.DomainCableTrayConduit;
    }
}
