// Stand-in for the host's Autodesk.Revit.DB.BoundingBoxUV (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class BoundingBoxUV : APIObject
    {
        public BoundingBoxUV()
        {
            Min = UV.Zero;
            Max = UV.Zero;
        }

        public BoundingBoxUV(double minU, double minV, double maxU, double maxV)
        {
            Min = new UV(minU, minV);
            Max = new UV(maxU, maxV);
        }

        public UV Min { get; set; }

        public UV Max { get; set; }
    }
}
