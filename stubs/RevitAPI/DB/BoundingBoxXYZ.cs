// Stand-in for the host's Autodesk.Revit.DB.BoundingBoxXYZ (RevitAPI).
namespace Autodesk.Revit.DB
{
    public class BoundingBoxXYZ : APIObject
    {
        private Transform transform = Transform.Identity;

        public XYZ Min { get; set; } = XYZ.Zero;

        public XYZ Max { get; set; } = XYZ.Zero;

        public Transform Transform
        {
            get => new Transform(transform);
            set => transform = new Transform(value);
        }

        public bool Enabled { get; set; } = true;
    }
}
