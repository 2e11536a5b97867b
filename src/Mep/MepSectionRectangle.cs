/*
 * Models the cross-section of a straight MEP curve as a rectangle in the plane perpendicular to
 * its axis, so that points and other sections can be tested against it. The constructor fixes a
 * center on the curve's line, two in-plane unit axes and four corners; after that the section is
 * never changed. Round elements get a square whose side is the diameter, oriented from a reference
 * direction. Rectangular elements use their own width, height and orientation. Contains tests
 * positions within the section plane, while Clamps tests only the extent along a chosen projection
 * direction.
 */
namespace Mep
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;
    using Autodesk.Revit.DB;
    using Common;
    using RevitCommon;
    using static RevitCommon.CurveExtensions;
    using static RevitCommon.XyzExtensions;

    ////    TopLeft       TopRight
    ////        +-----*-----+
    ////        |           |
    ////        *  Center   *
    ////        |           |
    ////        +-----*-----+
    ////    BottomLeft   BottomRight

    public sealed class MepSectionRectangle
    {
        /// <summary>
        /// Corners in the order TopRight, TopLeft, BottomLeft, BottomRight; CornerPoints exposes
        /// this same order.
        /// </summary>
        private List<XYZ> pointList;

        #region Initialization

        /// <summary>
        /// Throws if elem is null or not a regular MEP curve; st chooses which size (outside by
        /// default) gives the dimensions.
        /// </summary>
        public MepSectionRectangle(MEPCurve elem, XYZ refRight = null, XYZ refPoint = null, SizeType st = SizeType.Outside)
        {
            elem.AssertNotNull(nameof(elem));

            if (!ElementPredicates.IsRegularMep(elem))
            {
                throw new ArgumentOutOfRangeException(nameof(elem));
            }

            Line line = elem.GetLine();

            // Without a refPoint, the section is taken at the middle of the curve, normalized
            // parameter 0.5.
            refPoint = refPoint ?? line.Evaluate(0.5, true);
            double horizDim, vertDim;

            if (elem.IsRound())
            {
                // The default refRight must not be parallel to the axis, so a vertical curve gets
                // BasisX and any other curve gets BasisZ.
                if (refRight == null)
                {
                    if (line.Direction.IsParallelTo(XYZ.BasisZ))
                    {
                        refRight = XYZ.BasisX;
                    }
                    else
                    {
                        refRight = XYZ.BasisZ;
                    }
                }

                if (refRight.IsZeroLength())
                {
                    throw new ArgumentException(nameof(refRight));
                }

                // A parallel refRight would make the cross product below zero and leave no usable
                // basis.
                if (refRight.IsParallelTo(line.Direction))
                {
                    throw new InvalidOperationException("refRight is parallel to MepCurve element.");
                }

                // refRight need not be perpendicular to the axis; only its perpendicular part
                // survives. For axis (1,0,0) and refRight (0,0,1), BasisY = (0,-1,0) and BasisX =
                // (0,0,1).
                horizDim = vertDim = elem.GetDiameter(st);
                BasisY = line.Direction.CrossProduct(refRight).Normalize();
                BasisX = BasisY.CrossProduct(line.Direction).Normalize();
            }
            else
            {
                horizDim = elem.GetWidth(st);
                vertDim = elem.GetHeight(st);
                BasisX = elem.GetSelfDirection(RevitOrient.Right);
                BasisY = elem.GetSelfDirection(RevitOrient.Top);
            }

            // Half extents from the center; for width 0.4 and height 0.2 these are 0.2·BasisX and
            // 0.1·BasisY.
            XYZ horiz = BasisX * horizDim / 2;
            XYZ vert = BasisY * vertDim / 2;

            // Projecting onto the unbounded line keeps the center on the axis even when refPoint
            // lies off it or beyond the curve's ends.
            Center = line.UnboundProject(refPoint);

            MaxX_MaxY = Center + horiz + vert;
            MinX_MaxY = Center - horiz + vert;
            MinX_MinY = Center - horiz - vert;
            MaxX_MinY = Center + horiz - vert;

            pointList = new List<XYZ>
            {
                MaxX_MaxY,
                MinX_MaxY,
                MinX_MinY,
                MaxX_MinY
            };
        }

        #endregion

        #region Properties

        public XYZ Center { get; private set; }

        public XYZ MaxX_MaxY { get; private set; }

        public XYZ MinX_MaxY { get; private set; }

        public XYZ MinX_MinY { get; private set; }

        public XYZ MaxX_MinY { get; private set; }

        public XYZ TopRight
        {
            get { return MaxX_MaxY; }
        }

        public XYZ TopLeft
        {
            get { return MinX_MaxY; }
        }

        public XYZ BottomLeft
        {
            get { return MinX_MinY; }
        }

        public XYZ BottomRight
        {
            get { return MaxX_MinY; }
        }

        public ReadOnlyCollection<XYZ> CornerPoints
        {
            get
            {
                return pointList.AsReadOnly();
            }
        }

        public XYZ BasisX { get; private set; }

        public XYZ BasisY { get; private set; }

        /// <summary>
        /// True when the width has collapsed, so the two top corners coincide within tolerance.
        /// </summary>
        public bool IsZeroX
        {
            get { return MaxX_MaxY.IsAlmostEqualTo(MinX_MaxY); }
        }

        public bool IsZeroY
        {
            get { return MaxX_MaxY.IsAlmostEqualTo(MaxX_MinY); }
        }

        /// <summary>
        /// Exclusive or: true only when exactly one side has collapsed; a fully collapsed section
        /// gives false here and is reported by IsBothZero.
        /// </summary>
        public bool IsZero
        {
            get { return IsZeroX ^ IsZeroY; }
        }

        public bool IsBothZero
        {
            get { return IsZeroX && IsZeroY; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Mutual containment; since Contains rejects collapsed sections, a collapsed section never
        /// equals anything.
        /// </summary>
        public bool EqualsTo(MepSectionRectangle other)
        {
            return this.Contains(other) && other.Contains(this);
        }

        public bool Contains(XYZ point, double outerOffset = 0)
        {
            // Any collapsed section is rejected, whether one side or both sides have collapsed,
            // since a bound line below would otherwise be built from coincident points.
            if (IsZero || IsBothZero)
            {
                return false;
            }

            // The point is projected onto the infinite top edge and the infinite right edge, and
            // each projection is checked against that edge. The edge is stretched by outerOffset
            // at both ends, so the accepted area grows by outerOffset on every side. Distance
            // along the curve's axis is ignored.
            XYZ horiz = (TopRight - TopLeft).Normalize();
            Line horizLine = Line.CreateBound(
                TopLeft - horiz * outerOffset,
                TopRight + horiz * outerOffset);

            XYZ vert = (TopRight - BottomRight).Normalize();
            Line vertLine = Line.CreateBound(
                BottomRight - vert * outerOffset,
                TopRight + vert * outerOffset);

            return horizLine.Contains(horizLine.UnboundProject(point)) &&
                    vertLine.Contains(vertLine.UnboundProject(point));
        }

        public bool Contains(IEnumerable<XYZ> points, double outerOffset = 0)
        {
            // Stops at the first point outside; an empty sequence yields true.
            foreach (XYZ point in points)
            {
                if (!this.Contains(point, outerOffset))
                {
                    return false;
                }
            }

            return true;
        }

        public bool Contains(MepSectionRectangle other, double outerOffset = 0)
        {
            // Tests only the other section's four corners.
            return this.Contains(other.CornerPoints, outerOffset);
        }

        public bool Clamps(XYZ point, XYZ proj, double outerOffset = 0)
        {
            if (proj.IsZeroLength())
            {
                throw new InvalidOperationException("Project vector is zero lenght.");
            }

            proj = proj.Normalize();

            // A fully collapsed section has all corners at Center, so there is no extent to test.
            if (IsBothZero)
            {
                return false;
            }

            // The corners are projected onto a line through Center along proj and sorted with
            // PointDirectionComparer. The first and last items then serve as the ends of the
            // section's span along proj, each pushed outward by outerOffset.
            Line line = Line.CreateUnbound(Center, proj);
            var items = new List<XYZ>
            {
                line.UnboundProject(MaxX_MaxY),
                line.UnboundProject(MinX_MaxY),
                line.UnboundProject(MinX_MinY),
                line.UnboundProject(MaxX_MinY)
            };

            items.Sort(new PointDirectionComparer(proj));
            XYZ first = items.First() - proj * outerOffset;
            XYZ last = items.Last() + proj * outerOffset;

            // This occurs, for example, when proj runs along the curve's axis with no offset,
            // since every corner then projects onto Center.
            if (first.IsAlmostEqualTo(last))
            {
                return false;
            }

            return Line.CreateBound(first, last).Contains(line.UnboundProject(point));
        }

        public bool Clamps(IEnumerable<XYZ> points, XYZ proj, double outerOffset = 0)
        {
            if (proj.IsZeroLength())
            {
                throw new InvalidOperationException("Project vector is zero lenght.");
            }

            // Normalized once here, so a zero vector fails before any point is tested; an empty
            // sequence returns true.
            proj = proj.Normalize();

            foreach (XYZ point in points)
            {
                if (!this.Clamps(point, proj, outerOffset))
                {
                    return false;
                }
            }

            return true;
        }

        public bool Clamps(MepSectionRectangle other, XYZ proj, double outerOffset = 0)
        {
            if (proj.IsZeroLength())
            {
                throw new InvalidOperationException("Project vector is zero lenght.");
            }

            proj = proj.Normalize();
            // Checks only the other section's corners, along the same projection.
            return this.Clamps(other.CornerPoints, proj, outerOffset);
        }

        #endregion
    }
}
