// Stand-in for the host's Autodesk.Revit.DB.Electrical.Conduit (RevitAPI).
namespace Autodesk.Revit.DB.Electrical
{
    public class Conduit : CableTrayConduitBase
    {
        internal Conduit()
        {
            // The size a new conduit has until it is given its own: 25 mm.
            Diameter = 25 / 304.8;
        }

        public static Conduit Create(Document document, ElementId conduitType, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            CheckCreate<ConduitType>(document, conduitType, levelId, startPoint, endPoint);
            var conduit = new Conduit();
            conduit.Place(document, BuiltInCategory.OST_Conduit, conduitType, levelId, Line.CreateBound(startPoint, endPoint));
            return conduit;
        }

        internal override void AddSizeParameters()
        {
            AddSizeParameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM, () => Diameter, v => Diameter = v);
            // Here both read back Diameter, while in Revit outer and inner diameters have values
            // of their own from the conduit sizes.
            AddSizeParameter(BuiltInParameter.RBS_CONDUIT_OUTER_DIAM_PARAM, () => Diameter, null);
            AddSizeParameter(BuiltInParameter.RBS_CONDUIT_INNER_DIAM_PARAM, () => Diameter, null);
        }
    }
}
