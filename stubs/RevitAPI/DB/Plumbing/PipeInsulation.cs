// Stand-in for the host's Autodesk.Revit.DB.Plumbing.PipeInsulation (RevitAPI).
namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeInsulation : InsulationLiningBase
    {
        internal PipeInsulation()
        {
        }

        public static PipeInsulation Create(Document document, ElementId pipeOrContentElementId, ElementId pipeInsulationTypeId, double thickness) =>
            Create(new PipeInsulation(), document, pipeOrContentElementId, pipeInsulationTypeId, thickness, BuiltInCategory.OST_PipeInsulations);
    }
}
