// Stand-in for the host's Autodesk.Revit.DB.ElementIntersectsFilter, ElementIntersectsSolidFilter and
// ElementIntersectsElementFilter (RevitAPI): pass elements whose solids overlap a solid or another element's.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementIntersectsFilter : ElementSlowFilter
    {
        internal ElementIntersectsFilter(bool inverted)
            : base(inverted)
        {
        }

        /// <summary>Whether any of the solids overlaps any of the others (a common volume, not a touch).</summary>
        internal static bool Overlap(IEnumerable<Solid> solids, IList<Solid> others)
        {
            foreach (Solid solid in solids)
            {
                BoundingBoxXYZ box = solid.GetBoundingBox();
                foreach (Solid other in others)
                {
                    if (!BoxesMeet(box, other.GetBoundingBox()))
                    {
                        continue;
                    }
                    Solid common = BooleanOperationsUtils.ExecuteBooleanOperation(solid, other, BooleanOperationsType.Intersect);
                    if (common != null && System.Math.Abs(common.Volume) > 1e-9)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static bool BoxesMeet(BoundingBoxXYZ a, BoundingBoxXYZ b)
        {
            if (a == null || b == null)
            {
                return true;
            }
            XYZ aMin = a.Transform.OfPoint(a.Min), aMax = a.Transform.OfPoint(a.Max);
            XYZ bMin = b.Transform.OfPoint(b.Min), bMax = b.Transform.OfPoint(b.Max);
            return aMin.X <= bMax.X && bMin.X <= aMax.X && aMin.Y <= bMax.Y && bMin.Y <= aMax.Y && aMin.Z <= bMax.Z && bMin.Z <= aMax.Z;
        }
    }

    public class ElementIntersectsSolidFilter : ElementIntersectsFilter
    {
        private readonly Solid solid;

        public ElementIntersectsSolidFilter(Solid solid)
            : this(solid, false)
        {
        }

        public ElementIntersectsSolidFilter(Solid solid, bool inverted)
            : base(inverted)
        {
            this.solid = solid ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(solid));
        }

        public Solid GetSolid()
        {
            return solid;
        }

        internal override bool Matches(Element element)
        {
            return Overlap(element.GetCutSolids(), new[] { solid });
        }
    }

    public class ElementIntersectsElementFilter : ElementIntersectsFilter
    {
        private readonly Element element;

        public ElementIntersectsElementFilter(Element element)
            : this(element, false)
        {
        }

        public ElementIntersectsElementFilter(Element element, bool inverted)
            : base(inverted)
        {
            this.element = element ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(element));
        }

        internal override bool Matches(Element other)
        {
            if (other.Id == element.Id && other.Document == element.Document)
            {
                return false;
            }
            return Overlap(other.GetCutSolids(), element.GetCutSolids().ToList());
        }
    }
}
