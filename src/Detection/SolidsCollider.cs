/*
 * Collider made from a group of solids, reporting ColliderType.Solid. It keeps its own list of the
 * given solids and exposes them only through GetSolids. It returns zero diameters, no box and no
 * single solid. CreateTransformed builds a new collider from transformed copies. Check tests only
 * curve-type colliders, intersecting their base line with each solid.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitCommon;

namespace Detection
{
    public sealed class SolidsCollider : ColliderBase
    {
        /// <summary>
        /// Solids Constructive Solid Group
        /// </summary>
        private List<Solid> csg;
        
        public SolidsCollider(IEnumerable<Solid> solids) :
            base(null)
        {
            // The solids are copied into a list owned by this collider, so the caller's sequence
            // is read only once.
            csg = new List<Solid>();
            csg.AddRange(solids);
            ColliderType = ColliderType.Solid;
        }

        public override double GetCircumdiameter()
        {
            return 0d;
        }

        public override double GetIndiameter()
        {
            return 0d;
        }

        public override BoundingBoxXYZ GetOBB()
        {
            return null;
        }

        public override Solid GetSolid()
        {
            return null;
        }

        public override IEnumerable<Solid> GetSolids()
        {
            return this.csg;
        }

        public override ICollider CreateTransformed(Transform transform)
        {
            transform.AssertNotNull("transform");
            var solids = new List<Solid>();
            foreach (var solid in this.csg)
            {
                // Revit's SolidUtils returns a new transformed solid, leaving this collider's
                // solids unchanged.
                solids.Add(SolidUtils.CreateTransformed(solid, transform));
            }
            return new SolidsCollider(solids);
        }

        public override bool? Check(ICollider collider)
        {
            if (collider == null)
            {
                // A null collider counts as no collision.
                return false;
            }

            switch (collider.ColliderType)
            {
                case ColliderType.Rectangular:
                case ColliderType.Oval:
                case ColliderType.Round:
                    {
                        var option = new SolidCurveIntersectionOptions();
                        foreach (var solid in this.csg)
                        {
                            // Solids with fewer than two faces are skipped.
                            if (solid.Faces.Size >= 2)
                            {
                                // Asks for the pieces of the base line lying outside the solid; a
                                // line passing through a box leaves two outside pieces and counts
                                // as a hit, while a line that stops inside leaves one and does
                                // not.
                                option.ResultType = SolidCurveIntersectionMode.CurveSegmentsOutside;
                                var result = solid.IntersectWithCurve(collider.BaseLine, option);
                                if (result.SegmentCount > 1)
                                {
                                    return true;
                                }
                            }
                        }

                        return false;
                    }

                default:
                    {
                        // Null means this collider type pair is not decided here.
                        return null;
                    }
            }
        }
    }
}
