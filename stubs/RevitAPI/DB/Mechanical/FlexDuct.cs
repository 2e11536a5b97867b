// Stand-in for the host's Autodesk.Revit.DB.Mechanical.FlexDuct (RevitAPI).
namespace Autodesk.Revit.DB.Mechanical
{
    public class FlexDuct : MEPCurve
    {
        internal FlexDuct()
        {
        }

        public FlexDuctType FlexDuctType => Document?.GetElement(GetTypeId()) as FlexDuctType;

        internal override Domain ConnectorDomain => Domain.DomainHvac;

        internal override ConnectorProfileType ConnectorShape => FlexDuctType?.Shape ?? ConnectorProfileType.Round;

        internal override void AddSizeParameters()
        {
            if (ConnectorShape == ConnectorProfileType.Round)
            {
                AddSizeParameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, () => Diameter, v => Diameter = v);
            }
            else
            {
                AddSizeParameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM, () => Width, v => Width = v);
                AddSizeParameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, () => Height, v => Height = v);
            }
        }
    }
}
