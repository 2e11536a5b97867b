// Stand-in for the host's Autodesk.Revit.DB.Electrical.CableTray (RevitAPI).
namespace Autodesk.Revit.DB.Electrical
{
    public class CableTray : CableTrayConduitBase
    {
        internal CableTray()
        {
            // The size a new cable tray has until it is given its own: 200 x 100 mm.
            Width = 200 / 304.8;
            Height = 100 / 304.8;
        }

        internal override ConnectorProfileType ConnectorShape => ConnectorProfileType.Rectangular;

        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            CheckCreate<CableTrayType>(document, cableTrayType, levelId, startPoint, endPoint);
            var tray = new CableTray();
            tray.Place(document, BuiltInCategory.OST_CableTray, cableTrayType, levelId, Line.CreateBound(startPoint, endPoint));
            return tray;
        }

        internal override void AddSizeParameters()
        {
            AddSizeParameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM, () => Width, v => Width = v);
            AddSizeParameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM, () => Height, v => Height = v);
        }
    }
}
