// Stand-in for the host's Autodesk.Revit.DB.GeometryElement (RevitAPI).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects;

        /// <summary>Made by the stand-in's elements from the objects of their geometry.</summary>
        internal GeometryElement(IEnumerable<GeometryObject> objects)
        {
            this.objects = objects.ToList();
            foreach (var obj in this.objects)
            {
                obj.IsElementGeometry = true;
            }
        }

        /// <summary>
        /// Internal in this stub, while the host's GeometryElement.GetTransformed is public.
        /// </summary>
        internal GeometryElement GetTransformed(Transform transform) =>
            new GeometryElement(objects.Select(o => TransformObject(o, transform)));

        internal static GeometryObject TransformObject(GeometryObject obj, Transform transform)
        {
            switch (obj)
            {
                case Solid solid:
                    return SolidUtils.CreateTransformed(solid, transform);
                case Curve curve:
                    return curve.CreateTransformed(transform);
                case Point point:
                    return Point.Create(transform.OfPoint(point.Coord));
                case GeometryInstance instance:
                    return new GeometryInstance(instance.SymbolGeometry, transform.Multiply(instance.Transform));
                default:
                    return obj;
            }
        }

        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
