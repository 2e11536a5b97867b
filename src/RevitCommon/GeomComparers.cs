/*
 * Equality and ordering comparers for Revit points, element ids, references, elements, connectors,
 * planar faces, vectors and 3D rectangles, for use in hash-based collections, Distinct and
 * sorting. Equality comparers match ids by their integer value or points by a distance tolerance.
 * The tolerance-based ones return a constant hash, so hashed lookups fall back to calling Equals
 * pairwise. Ordering comparers either compare integer ids directly or delegate to extension
 * methods such as PointCompareTo, VectorCompareTo and CompareByAngle. Some classes expose one
 * shared Default instance, while ReferenceEqualityComparer and ConnectorOriginComparer build a new
 * one on each read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    public sealed class SamePointComparer : IEqualityComparer<XYZ>
    {
        /// <summary>
        /// The comparer holds no state, so this one shared instance serves every caller.
        /// </summary>
        public static SamePointComparer Default { [MethodImpl(MethodImplOptions.NoInlining)] get { return _default; } }

        private static readonly SamePointComparer _default = new SamePointComparer();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(XYZ x, XYZ y)
        {
            // Two nulls count as equal and one null as unequal, so IsAlmostEqualTo is only reached
            // with both points present.
            if (x == null && y == null) return true;
            if (x == null && y != null) return false;
            if (x != null && y == null) return false;

            // Tolerance equality is not transitive: a may match b and b match c while a and c
            // differ, so Distinct over a chain of close points can keep different survivors
            // depending on input order.
            return x.IsAlmostEqualTo(y);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHashCode(XYZ obj)
        {
            // Equality uses a tolerance, so nearby points cannot be bucketed apart; all share one hash.
            return 0;
        }
    }

    public sealed class SameElementIdComparer : IEqualityComparer<ElementId>
    {
        public static SameElementIdComparer Default { [MethodImpl(MethodImplOptions.NoInlining)] get { return _default; } }

        private static readonly SameElementIdComparer _default = new SameElementIdComparer();

        #region Implementation of IEqualityComparer<in ElementId>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(ElementId x, ElementId y)
        {
            // Ids are matched by integer value, so two separate ElementId objects for the same
            // element are equal; a null argument throws on the IntegerValue access.
            return x.IntegerValue == y.IntegerValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHashCode(ElementId obj)
        {
            return obj.GetHashCode();
        }

        #endregion
    }

    public sealed class SameReferenceIdComparer : IEqualityComparer<Reference>
    {
        public static SameReferenceIdComparer Default { [MethodImpl(MethodImplOptions.NoInlining)] get { return _default; } }

        private static readonly SameReferenceIdComparer _default = new SameReferenceIdComparer();

        #region Implementation of IEqualityComparer<in Reference>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(Reference x, Reference y)
        {
            // The Reference objects themselves must be non-null; only their ElementId may be null,
            // and two null ids count as equal.
            if (x.ElementId == null && y.ElementId == null) return true;
            // The XOR is true when exactly one id is null, e.g. x.ElementId null and y.ElementId
            // set gives true, so the pair is unequal.
            if (x.ElementId == null ^ y.ElementId == null) return false;

            return x.ElementId.IntegerValue == y.ElementId.IntegerValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHashCode(Reference obj)
        {
            // Equal integer values give equal hashes as Equals requires; a null id hashes to 0,
            // the same bucket as an id whose value is 0.
            return obj.ElementId == null ? 0 : obj.ElementId.IntegerValue;
        }

        #endregion
    }

    public class SameElementComparer : IEqualityComparer<Element>
    {
        private static SameElementComparer _default;
        /// <summary>
        /// The instance is created on the first read and reused afterwards; the private constructor
        /// leaves this property as the only way to obtain one.
        /// </summary>
        public static SameElementComparer Default { [MethodImpl(MethodImplOptions.NoInlining)] get { return _default ?? (_default = new SameElementComparer()); } }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private SameElementComparer()
        {
        }

        #region Implementation of IEqualityComparer<in Element>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(Element x, Element y)
        {
            // Elements are matched by id value, so different Element objects fetched for the same
            // element compare equal.
            return x.Id.IntegerValue == y.Id.IntegerValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHashCode(Element obj)
        {
            return obj.Id.IntegerValue.GetHashCode();
        }

        #endregion
    }

    public sealed class ElementIdComparer : IComparer<Element>
    {
        /// <summary>
        /// Fixed in the constructor; it only flips the sign of the result for unequal ids.
        /// </summary>
        private bool _isDescending
        { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public static ElementIdComparer Ascend { [MethodImpl(MethodImplOptions.NoInlining)] get { return _ascend; } }

        public static ElementIdComparer Descend { [MethodImpl(MethodImplOptions.NoInlining)] get { return _descend; } }

        /// <summary>
        /// The constructor is private, so these two instances are the only ascending and descending
        /// comparers.
        /// </summary>
        private static readonly ElementIdComparer _ascend = new ElementIdComparer(descend: false);

        private static readonly ElementIdComparer _descend = new ElementIdComparer(descend: true);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ElementIdComparer(bool descend)
        {
            _isDescending = descend;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(Element x, Element y)
        {
            int intX = x.Id.IntegerValue;
            int intY = y.Id.IntegerValue;

            // Example: ids 5 and 9 give -1 through Ascend and 1 through Descend; equal ids give 0
            // in both.
            if (intX == intY) return 0;
            else if (intX < intY)
            {
                if (!_isDescending) return -1;
                return 1;
            }
            else if (intX > intY)
            {
                if (!_isDescending) return 1;
                return -1;
            }
            else throw new InvalidOperationException("ElementIdComparer");
        }
    }

    public class ReferenceEqualityComparer : IEqualityComparer<Reference>
    {
        /// <summary>
        /// Each read of Default builds a fresh comparer rather than returning a shared one.
        /// </summary>
        public static ReferenceEqualityComparer Default { [MethodImpl(MethodImplOptions.NoInlining)] get { return new ReferenceEqualityComparer(); } }
        #region Implementation of IEqualityComparer<in Reference>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(Reference x, Reference y)
        {
            return x.ElementId == y.ElementId;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHashCode(Reference obj)
        {
            return obj.ElementId.GetHashCode();
        }
        #endregion
    }

    public class ConnectorOriginComparer : IEqualityComparer<Connector>
    {
        /// <summary>
        /// Each read of Default builds a fresh comparer.
        /// </summary>
        public static ConnectorOriginComparer Default { [MethodImpl(MethodImplOptions.NoInlining)] get { return new ConnectorOriginComparer(); } }
        #region Implementation of IEqualityComparer<in Connector>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(Connector x, Connector y)
        {
            // Unlike SamePointComparer, a null connector never matches, not even another null;
            // origins match when within Constants.ShortCurveTolerance as judged by
            // XyzUtils.EqualsTo.
            return x != null && y != null && XyzUtils.EqualsTo(x.Origin, y.Origin, Constants.ShortCurveTolerance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHashCode(Connector x)
        {
            // Origins match within a tolerance, so nearby origins cannot be bucketed apart; all share one hash.
            return 0;
        }

        #endregion
    }

    public class PlanarFaceAngleComparer : IComparer<PlanarFace>
    {
        /// <summary>
        /// A public static field built with no direction, so it compares against BasisZ unless
        /// someone assigns Direction, which then changes the ordering for every user of this
        /// instance.
        /// </summary>
        public static PlanarFaceAngleComparer Default = new PlanarFaceAngleComparer();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlanarFaceAngleComparer(XYZ direction = null)
        {
            Direction = direction;
        }

        public XYZ Direction { [MethodImpl(MethodImplOptions.NoInlining)] get { return _direction; } [MethodImpl(MethodImplOptions.NoInlining)] set { _direction = value; } }

        private XYZ _direction;

        #region Implementation of IComparer<in PlanarFace>


        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(PlanarFace x, PlanarFace y)
        {
            // A null Direction falls back to XYZ.BasisZ at each comparison.
            return x.CompareByAngle(y, Direction ?? XYZ.BasisZ);
        }

        #endregion
    }

    public class PointComparer : IComparer<XYZ>
    {
        public static PointComparer Default = new PointComparer();

        #region Implementation of IComparer<in XYZ>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(XYZ x, XYZ y)
        {
            // The ordering is whatever the PointCompareTo extension defines; this class only
            // adapts it to IComparer.
            return x.PointCompareTo(y);
        }

        #endregion
    }

    public class VectorComparer : IComparer<XYZ>
    {
        public XYZ Direction { [MethodImpl(MethodImplOptions.NoInlining)] get { return _direction; } [MethodImpl(MethodImplOptions.NoInlining)] set { _direction = value; } }

        private XYZ _direction { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public VectorComparer(XYZ direction)
        {
            Direction = direction;
        }

        #region Implementation of IComparer<in XYZ>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(XYZ x, XYZ y)
        {
            // The primary key is the comparison relative to Direction.
            var value = x.VectorCompareTo(y, Direction);
            // When the first comparison ties, VectorComparePositiveTo supplies a second key, so
            // vectors equal on the first key can still be ordered.
            if (value == 0)
                return x.VectorComparePositiveTo(y);
            return value;
        }

        #endregion
    }

    public class Rectangle3DComparer : IComparer<Rectangle3D>
    {
        public XYZ Direction { [MethodImpl(MethodImplOptions.NoInlining)] get { return _direction; } [MethodImpl(MethodImplOptions.NoInlining)] set { _direction = value; } }
        public Rectangle3DPosition RectPosition { [MethodImpl(MethodImplOptions.NoInlining)] get { return _rectDirection; } [MethodImpl(MethodImplOptions.NoInlining)] set { _rectDirection = value; } }

        private XYZ _direction { get; set; }

        private Rectangle3DPosition _rectDirection { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Rectangle3DComparer(XYZ direction, Rectangle3DPosition rectDirection)
        {
            Direction = direction;
            RectPosition = rectDirection;
        }

        #region Implementation of IComparer<in Rectangle3D>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(Rectangle3D x, Rectangle3D y)
        {
            // Direction is checked on each call rather than in the constructor because the setter
            // can change it, including to null, after construction.
            if (Direction == null) throw new ArgumentNullException("Direction");
            // The stored Rectangle3DPosition is cast to RectPosition to pick one feature point of
            // each rectangle, and those two points are then ordered along Direction.
            return x.GetFeaturePoint((RectPosition)RectPosition).PointCompareTo(y.GetFeaturePoint((RectPosition)RectPosition), Direction);
        }
        #endregion
    }
}
