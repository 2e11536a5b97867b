// Stand-in for the host's Autodesk.Revit.DB.Mechanical.DuctType (RevitAPI): its shape is the shape of its ducts.
namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctType : MEPCurveType
    {
        internal DuctType()
        {
        }

        public ConnectorProfileType Shape { get; internal set; } = ConnectorProfileType.Rectangular;
    }
}
