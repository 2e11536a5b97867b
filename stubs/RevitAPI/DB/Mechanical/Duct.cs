// Stand-in for the host's Autodesk.Revit.DB.Mechanical.Duct (RevitAPI): round, rectangular or oval by its type.
namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        internal Duct()
        {
        }

        public DuctType DuctType => Document?.GetElement(GetTypeId()) as DuctType;

        internal override Domain ConnectorDomain => Domain.DomainHvac;

        internal override ConnectorProfileType ConnectorShape => DuctType?.Shape ?? ConnectorProfileType.Rectangular;

        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            CheckCreate<DuctType>(document, ductTypeId, levelId, startPoint, endPoint);
            var duct = new Duct();
            duct.Place(document, BuiltInCategory.OST_DuctCurves, ductTypeId, levelId, Line.CreateBound(startPoint, endPoint));
            // The size a new duct has until it is given its own: 400 x 300 mm, or 400 mm round.
            if (duct.ConnectorShape == ConnectorProfileType.Round)
            {
                duct.Diameter = 400 / 304.8;
            }
            else
            {
                duct.Width = 400 / 304.8;
                duct.Height = 300 / 304.8;
            }
            duct.SetSystemType(systemTypeId);
            return duct;
        }

        public void SetSystemType(ElementId systemTypeId) => SetSystem<MechanicalSystemType>(systemTypeId);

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
