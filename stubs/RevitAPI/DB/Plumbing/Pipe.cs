// Stand-in for the host's Autodesk.Revit.DB.Plumbing.Pipe (RevitAPI).
namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        internal Pipe()
        {
            // The size a new pipe has until it is given its own: 100 mm.
            Diameter = 100 / 304.8;
        }

        public PipeType PipeType => Document?.GetElement(GetTypeId()) as PipeType;

        internal override Domain ConnectorDomain => Domain.DomainPiping;

        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            CheckCreate<PipeType>(document, pipeTypeId, levelId, startPoint, endPoint);
            var pipe = new Pipe();
            pipe.Place(document, BuiltInCategory.OST_PipeCurves, pipeTypeId, levelId, Line.CreateBound(startPoint, endPoint));
            pipe.SetSystemType(systemTypeId);
            return pipe;
        }

        public void SetSystemType(ElementId systemTypeId) => SetSystem<PipingSystemType>(systemTypeId);

        internal override void AddSizeParameters()
        {
            AddSizeParameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, () => Diameter, v => Diameter = v);
            // Outer and inner diameters here both read the nominal Diameter. In Revit they come
            // from the pipe segment's sizes and differ from the nominal size.
            AddSizeParameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER, () => Diameter, null);
            AddSizeParameter(BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM, () => Diameter, null);
            AddSizeParameter(BuiltInParameter.RBS_PIPE_INNER_DIAMETER, () => Diameter, null);
        }
    }
}
