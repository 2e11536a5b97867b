// Stand-in for the host's Autodesk.Revit.DB.Point (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class Point : GeometryObject
    {
        private Point(XYZ coord)
        {
            Coord = coord;
        }

        public static Point Create(XYZ coord) => new Point(coord);

        public XYZ Coord { get; }
    }
}
