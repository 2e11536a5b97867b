// Stand-in for the host's Autodesk.Revit.DB.Location (RevitAPI): where an element stands; moving or turning
// it moves or turns the element.
namespace Autodesk.Revit.DB
{
    public class Location : APIObject
    {
        internal Location()
        {
        }

        /// <summary>The element that the location belongs to.</summary>
        internal Element Owner { get; set; }

        public bool Move(XYZ translation)
        {
            if (translation == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(translation));
            }
            Apply(Transform.CreateTranslation(translation));
            return true;
        }

        public bool Rotate(Line axis, double angle)
        {
            if (axis == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(axis));
            }
            Apply(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));
            return true;
        }

        private void Apply(Transform transform)
        {
            if (Owner != null)
            {
                Owner.ApplyTransform(transform);
            }
            else
            {
                TransformBy(transform);
            }
        }

        /// <summary>A copy of the location, for a copied element.</summary>
        internal virtual Location Copy()
        {
            return new Location();
        }

        /// <summary>Moves the location itself by a transform.</summary>
        internal virtual void TransformBy(Transform transform)
        {
        }
    }
}
