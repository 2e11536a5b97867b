// Stand-in for the host's Autodesk.Revit.DB.BooleanOperationsUtils (RevitAPI).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class BooleanOperationsUtils
    {
        public static Solid ExecuteBooleanOperation(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            if (solid0 == null || solid1 == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(solid0 == null ? nameof(solid0) : nameof(solid1));
            }
            switch (booleanType)
            {
                case BooleanOperationsType.Intersect:
                    return Intersect(solid0, solid1);
                case BooleanOperationsType.Union:
                    return Union(solid0, solid1);
                default:
                    return Difference(solid0, solid1);
            }
        }

        public static void ExecuteBooleanOperationModifyingOriginalSolid(Solid solid0, Solid solid1, BooleanOperationsType booleanType)
        {
            var result = ExecuteBooleanOperation(solid0, solid1, booleanType);
            solid0.FaceList = result.FaceList;
            solid0.Parts = result.Parts;
        }

        public static Solid CutWithHalfSpace(Solid solid, Plane plane)
        {
            // Keeps the side that the plane's normal points to.
            var result = solid.ClipKeepBelow(plane.Origin, plane.Normal.Negate());
            return result.IsEmpty ? new Solid(new Face[0]) : result;
        }

        private static Solid ClipByConvex(Solid solid, Solid convex)
        {
            var result = solid;
            foreach (var (o, n) in convex.Planes())
            {
                result = result.ClipKeepBelow(o, n);
                if (result.IsEmpty)
                {
                    return new Solid(new Face[0]);
                }
            }
            return result;
        }

        private static Solid Intersect(Solid a, Solid b)
        {
            if (a.IsEmpty || b.IsEmpty)
            {
                return new Solid(new Face[0]);
            }
            // Cut the one solid by the half-spaces of the other where that is convex (boxes, prisms, cylinders),
            // else by each convex piece of the other.
            if (b.IsConvex())
            {
                return ClipByConvex(a, b);
            }
            if (a.IsConvex())
            {
                return ClipByConvex(b, a);
            }
            var cutter = b.Parts != null ? b : a.Parts != null ? a : null;
            // When neither solid is convex or split into Parts, this stub clips a by b's Planes
            // just as it does for a convex b, so the result can differ from Revit's true
            // intersection of a non-convex b.
            if (cutter == null)
            {
                return ClipByConvex(a, b);
            }
            var other = ReferenceEquals(cutter, b) ? a : b;
            var pieces = cutter.Parts.Select(p => ClipByConvex(other, p)).Where(p => !p.IsEmpty).ToList();
            return new Solid(pieces.SelectMany(p => p.FaceList));
        }

        /// <summary>The parts of a solid outside a convex solid, as disjoint pieces cut by its planes.</summary>
        private static List<Solid> Outside(Solid solid, Solid convex)
        {
            var pieces = new List<Solid>();
            if (!Overlaps(solid, convex))
            {
                pieces.Add(solid);
                return pieces;
            }
            var rest = solid;
            foreach (var (o, n) in convex.Planes())
            {
                var piece = rest.ClipKeepBelow(o, n.Negate());
                if (!piece.IsEmpty)
                {
                    pieces.Add(piece);
                }
                rest = rest.ClipKeepBelow(o, n);
                if (rest.IsEmpty)
                {
                    break;
                }
            }
            return pieces;
        }

        private static bool Overlaps(Solid a, Solid b)
        {
            var ba = a.GetBoundingBox();
            var bb = b.GetBoundingBox();
            return ba != null && bb != null
                && ba.Min.X <= bb.Max.X + 1e-9 && bb.Min.X <= ba.Max.X + 1e-9
                && ba.Min.Y <= bb.Max.Y + 1e-9 && bb.Min.Y <= ba.Max.Y + 1e-9
                && ba.Min.Z <= bb.Max.Z + 1e-9 && bb.Min.Z <= ba.Max.Z + 1e-9;
        }

        private static List<Solid> PartsOf(Solid solid) => solid.Parts ?? (solid.IsConvex() ? new List<Solid> { solid } : null);

        /// <summary>Convex pieces minus the convex parts of another solid, as convex pieces.</summary>
        private static List<Solid> Subtract(List<Solid> pieces, List<Solid> cutters)
        {
            foreach (var cutter in cutters)
            {
                pieces = pieces.SelectMany(p => Outside(p, cutter)).ToList();
            }
            return pieces;
        }

        private static Solid Union(Solid a, Solid b)
        {
            if (a.IsEmpty)
            {
                return SolidUtils.Clone(b);
            }
            if (b.IsEmpty)
            {
                return SolidUtils.Clone(a);
            }
            var partsA = PartsOf(a);
            var partsB = PartsOf(b);
            // Unlike Revit, whose union gives one solid bounded by the merged outer surface, this
            // stub's shells can overlap where a and b meet.
            if (partsA == null || partsB == null)
            {
                // Neither side known as convex pieces: both shells side by side.
                return new Solid(a.FaceList.Concat(b.FaceList));
            }
            // a, and the pieces of b outside it (their faces on a's boundary lie inside the union).
            var rest = Subtract(partsB, partsA);
            return new Solid(a.FaceList.Concat(rest.SelectMany(p => p.FaceList))) { Parts = partsA.Concat(rest).ToList() };
        }

        private static Solid Difference(Solid a, Solid b)
        {
            var partsA = PartsOf(a);
            var partsB = PartsOf(b);
            // If b is neither convex nor split into Parts, this stub returns an unchanged copy of
            // a and ignores b, whereas Revit subtracts any solid b from a.
            if (a.IsEmpty || b.IsEmpty || partsB == null)
            {
                return SolidUtils.Clone(a);
            }
            var pieces = Subtract(partsA ?? new List<Solid> { a }, partsB);
            return new Solid(pieces.SelectMany(p => p.FaceList)) { Parts = partsA != null ? pieces : null };
        }
    }
}
