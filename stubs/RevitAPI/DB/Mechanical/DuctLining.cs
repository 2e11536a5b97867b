// Stand-in for the host's Autodesk.Revit.DB.Mechanical.DuctLining (RevitAPI).
namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctLining : InsulationLiningBase
    {
        internal DuctLining()
        {
        }

        internal override bool IsLining => true;

        public static DuctLining Create(Document document, ElementId ductOrContentElementId, ElementId ductLiningTypeId, double thickness) =>
            Create(new DuctLining(), document, ductOrContentElementId, ductLiningTypeId, thickness, BuiltInCategory.OST_DuctLinings);
    }
}
