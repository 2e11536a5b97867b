// Stand-in for the host's Autodesk.Revit.DB.LocationCurve (RevitAPI): the curve along which an element stands.
namespace Autodesk.Revit.DB
{
    public class LocationCurve : Location
    {
        private Curve curve;

        internal LocationCurve(Curve curve)
        {
            this.curve = curve;
        }

        public Curve Curve
        {
            get { return curve; }
            set
            {
                var old = curve;
                MEPCurve.RecordUndo(Owner, () => curve = old);
                curve = value ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(value));
                Owner?.NotifyModified();
            }
        }

        internal override Location Copy()
        {
            return new LocationCurve(curve);
        }

        internal override void TransformBy(Transform transform)
        {
            var old = curve;
            MEPCurve.RecordUndo(Owner, () => curve = old);
            curve = curve.CreateTransformed(transform);
        }
    }
}
