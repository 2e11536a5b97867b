// Stand-in for the host's Autodesk.Revit.DB.Mechanical.FlexDuctType (RevitAPI): its shape is the shape of its ducts.
namespace Autodesk.Revit.DB.Mechanical
{
    public class FlexDuctType : MEPCurveType
    {
        internal FlexDuctType()
        {
        }

        public ConnectorProfileType Shape { get; internal set; } = ConnectorProfileType.Rectangular;
    }
}
