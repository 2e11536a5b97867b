// Stand-in for the host's Autodesk.Revit.DB.Level (RevitAPI): a named elevation.
namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        private double elevation;

        internal Level()
        {
        }

        public double Elevation
        {
            get { return elevation; }
            set
            {
                elevation = value;
                NotifyModified();
            }
        }

        public double ProjectElevation
        {
            get { return elevation; }
        }

        internal override void ApplyTransform(Transform transform)
        {
            elevation = transform.OfPoint(new XYZ(0, 0, elevation)).Z;
            base.ApplyTransform(transform);
        }
    }
}
