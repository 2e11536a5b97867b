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
            // Cut the one solid by the half-spaces of the other, which must be convex (boxes, prisms, cylinders).
            return b.IsConvex() ? ClipByConvex(a, b) : ClipByConvex(b, a);
        }

        /// <summary>The parts of a solid outside a convex solid, as disjoint convex-cut pieces.</summary>
        private static List<Face> Outside(Solid solid, Solid convex)
        {
            var faces = new List<Face>();
            var rest = solid;
            foreach (var (o, n) in convex.Planes())
            {
                var piece = rest.ClipKeepBelow(o, n.Negate());
                if (!piece.IsEmpty)
                {
                    faces.AddRange(piece.FaceList);
                }
                rest = rest.ClipKeepBelow(o, n);
                if (rest.IsEmpty)
                {
                    break;
                }
            }
            return faces;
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
            if (a.IsConvex())
            {
                return new Solid(a.FaceList.Concat(Outside(b, a)));
            }
            if (b.IsConvex())
            {
                return new Solid(b.FaceList.Concat(Outside(a, b)));
            }
            return new Solid(a.FaceList.Concat(b.FaceList));
        }

        private static Solid Difference(Solid a, Solid b)
        {
            if (a.IsEmpty || b.IsEmpty || !b.IsConvex())
            {
                return SolidUtils.Clone(a);
            }
            return new Solid(Outside(a, b));
        }
    }
}
