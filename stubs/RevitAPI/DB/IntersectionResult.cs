// Stand-in for the host's Autodesk.Revit.DB.IntersectionResult (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class IntersectionResult : APIObject
    {
        public XYZ XYZPoint { get; internal set; }

        public UV UVPoint { get; internal set; }

        public double Parameter { get; internal set; }

        public double Distance { get; internal set; }
    }
}
