// Stand-in for the host's Autodesk.Revit.DB.Plumbing.FlexPipe (RevitAPI).
namespace Autodesk.Revit.DB.Plumbing
{
    public class FlexPipe : MEPCurve
    {
        internal FlexPipe()
        {
        }

        public FlexPipeType FlexPipeType => Document?.GetElement(GetTypeId()) as FlexPipeType;

        internal override Domain ConnectorDomain => Domain.DomainPiping;

        internal override void AddSizeParameters()
        {
            AddSizeParameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, () => Diameter, v => Diameter = v);
            AddSizeParameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER, () => Diameter, null);
            AddSizeParameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM, () => Diameter, null);
        }
    }
}
