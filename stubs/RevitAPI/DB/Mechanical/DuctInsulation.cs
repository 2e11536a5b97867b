// Stand-in for the host's Autodesk.Revit.DB.Mechanical.DuctInsulation (RevitAPI).
namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctInsulation : InsulationLiningBase
    {
        internal DuctInsulation()
        {
        }

        public static DuctInsulation Create(Document document, ElementId ductOrContentElementId, ElementId ductInsulationTypeId, double thickness) =>
            Create(new DuctInsulation(), document, ductOrContentElementId, ductInsulationTypeId, thickness, BuiltInCategory.OST_DuctInsulations);
    }
}
