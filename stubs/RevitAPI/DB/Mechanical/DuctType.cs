// Stand-in for the host's Autodesk.Revit.DB.Mechanical.DuctType (RevitAPI): its shape is the shape of its ducts.
namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctType : MEPCurveType
    {
        internal DuctType()
        {
        }

        public ConnectorProfileType Shape { get; internal set; } = ConnectorProfileType.Rectangular;

        /// <summary>The system family of the type's shape, as the host names it (Chinese).</summary>
        public override string FamilyName => Shape == ConnectorProfileType.Round ? "圆形风管"
            : Shape == ConnectorProfileType.Oval ? "椭圆形风管" : "矩形风管";
    }
}
