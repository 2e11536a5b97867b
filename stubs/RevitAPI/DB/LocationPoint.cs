// Stand-in for the host's Autodesk.Revit.DB.LocationPoint (RevitAPI): the point at which an element stands,
// and its turn about the vertical.
using System;

namespace Autodesk.Revit.DB
{
    public class LocationPoint : Location
    {
        private XYZ point;

        internal LocationPoint(XYZ point, double rotation = 0.0)
        {
            this.point = point;
            Rotation = rotation;
        }

        public XYZ Point
        {
            get { return point; }
            set
            {
                if (value == null)
                {
                    throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(value));
                }
                if (Owner != null)
                {
                    Owner.ApplyTransform(Transform.CreateTranslation(value - point));
                }
                else
                {
                    point = value;
                }
            }
        }

        /// <summary>The angle in the XY plane from the X axis, in radians.</summary>
        public double Rotation { get; private set; }

        internal override Location Copy()
        {
            return new LocationPoint(point, Rotation);
        }

        internal override void TransformBy(Transform transform)
        {
            point = transform.OfPoint(point);
            XYZ x = transform.OfVector(new XYZ(Math.Cos(Rotation), Math.Sin(Rotation), 0));
            if (Math.Abs(x.X) > 1e-12 || Math.Abs(x.Y) > 1e-12)
            {
                Rotation = Math.Atan2(x.Y, x.X);
            }
        }
    }
}
