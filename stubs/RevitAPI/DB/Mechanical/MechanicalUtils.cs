// Stand-in for the host's Autodesk.Revit.DB.Mechanical.MechanicalUtils (RevitAPI).
namespace Autodesk.Revit.DB.Mechanical
{
    public static class MechanicalUtils
    {
        public static ElementId BreakCurve(Document document, ElementId ductId, XYZ ptBreak)
        {
            if (!(document.GetElement(ductId) is Duct duct))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not a duct.");
            }
            return duct.Break(ptBreak);
        }
    }
}
