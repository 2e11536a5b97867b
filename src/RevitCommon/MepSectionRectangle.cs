/*
 * Builds the cross-section rectangle of a straight duct, pipe or similar MEP curve at a point on
 * its axis, then answers 2D containment questions against it. The constructor sets a center and
 * two in-plane axes, from the element's own right and top directions or, for round elements, from
 * a reference vector; it stores the four corners once. The Contains overloads test points against
 * both edges at once, while the Clamps overloads test them only along a chosen direction. The
 * point-list and rectangle overloads call the single-point ones and stop at the first failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using JetBrains.Annotations;
using Line2D = Autodesk.Revit.DB.Line;

namespace RevitCommon
{
	public sealed class MepSectionRectangle
	{
		private const double AngleTolerance = 0.0017453292519943279;
		private const double LengthTolerance = 1e-09;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MepSectionRectangle([NotNull] MEPCurve elem, XYZ refRight = null, XYZ refPoint = null, SizeType st = SizeType.Outside)
		{
			elem.AssertNotNull(nameof(elem));

			if(!ElementPredicates.IsRegularMep(elem))
			{
				throw new ArgumentOutOfRangeException(nameof(elem));
			}

			// For round elements BasisX and BasisY are built perpendicular to this line, so every
			// corner lies in the plane through Center across the axis.
			var line = elem.GetLine();
			refPoint = refPoint ?? line.GetMidpoint();

			double width;
			double height;
			if(elem.IsRound())
			{
				// Example: a horizontal pipe along X gets refRight = Z, so BasisY = X×Z = −Y and
				// BasisX = (−Y)×X = Z; a vertical pipe along Z gets refRight = X, so BasisY = Y
				// and BasisX = X.
				if(refRight is null)
				{
					if(line.Direction.IsParallelTo(XYZ.BasisZ, AngleTolerance))
					{
						refRight = XYZ.BasisX;
					}
					else
					{
						refRight = XYZ.BasisZ;
					}
				}

				if(refRight.IsZeroLength())
				{
					throw new ArgumentException(nameof(refRight));
				}

				// A reference parallel to the axis would give a zero cross product, and Normalize
				// would then have no direction to return.
				if(refRight.IsParallelTo(line.Direction, AngleTolerance))
				{
					throw new InvalidOperationException($"{nameof(refRight)} is parallel to MepCurve element.");
				}

				width = height = elem.GetDiameter(st);
				BasisY = line.Direction.CrossProduct(refRight).Normalize();
				BasisX = BasisY.CrossProduct(line.Direction).Normalize();
			}
			else
			{
				width = elem.GetWidth(st);
				height = elem.GetHeight(st);
				BasisX = elem.GetSelfDirection(RevitOrient.Right);
				BasisY = elem.GetSelfDirection(RevitOrient.Top);
			}

			var maxHalf = BasisX * width / 2;
			var minHalf = BasisY * height / 2;

			// The projection puts Center on the axis even when refPoint lies off it.
			Center = line.UnboundProject(refPoint);

			// Example: Center at the origin, BasisX = (1,0,0), BasisY = (0,1,0), width 4 and
			// height 2 give MaxX_MaxY = (2,1,0) and MinX_MinY = (−2,−1,0).
			MaxX_MaxY = Center + maxHalf + minHalf;
			MinX_MaxY = Center - maxHalf + minHalf;
			MinX_MinY = Center - maxHalf - minHalf;
			MaxX_MinY = Center + maxHalf - minHalf;

			// The corners are stored in order around the rectangle, and CornerPoints hands out a
			// new read-only wrapper over this list on each call.
			cornerPoints = new List<XYZ> { MaxX_MaxY, MinX_MaxY, MinX_MinY, MaxX_MinY };
		}

		public XYZ Center
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public XYZ MaxX_MaxY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public XYZ MinX_MaxY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public XYZ MinX_MinY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public XYZ MaxX_MinY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public XYZ TopRight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => MaxX_MaxY;
		}

		public XYZ TopLeft
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => MinX_MaxY;
		}

		public XYZ BottomLeft
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => MinX_MinY;
		}

		public XYZ BottomRight
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => MaxX_MinY;
		}

		public ReadOnlyCollection<XYZ> CornerPoints
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => cornerPoints.AsReadOnly();
		}

		public XYZ BasisX
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		public XYZ BasisY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set;
		}

		/// <summary>
		/// The two corners differ by width times BasisX, so this is true when the width is near
		/// zero.
		/// </summary>
		public bool IsZeroX
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => MaxX_MaxY.IsAlmostEqualTo(MinX_MaxY);
		}

		public bool IsZeroY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => MaxX_MaxY.IsAlmostEqualTo(MaxX_MinY);
		}

		public bool IsZero
		{
			// Exclusive or: true when exactly one dimension has collapsed, and false when both
			// have.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => IsZeroX ^ IsZeroY;
		}

		public bool IsBothZero
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => IsZeroX && IsZeroY;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool EqualsTo([NotNull] MepSectionRectangle other) => Contains(other) && other.Contains(this);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Contains(XYZ point, double outerOffset = 0)
		{
			// Any collapsed dimension makes the point test return false.
			if(IsZero || IsBothZero)
			{
				return false;
			}

			var topProj = (TopRight - TopLeft).Normalize();
			var topLine = Line2D.CreateBound(TopLeft - topProj * outerOffset, TopRight + topProj * outerOffset);

			var rightProj = (TopRight - BottomRight).Normalize();
			var rightLine = Line2D.CreateBound(BottomRight - rightProj * outerOffset, TopRight + rightProj * outerOffset);

			// Projecting onto the unbound top and right edge lines keeps only the point's BasisX
			// and BasisY coordinates. Its distance along the curve axis is ignored. outerOffset
			// lengthens each edge at both ends, widening the accepted band.
			var isAcrossTopLine = topLine.Contains(topLine.UnboundProject(point), LengthTolerance);
			var isAcrossRightLine = rightLine.Contains(rightLine.UnboundProject(point), LengthTolerance);

			return isAcrossTopLine && isAcrossRightLine;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Contains(IEnumerable<XYZ> points, double outerOffset = 0)
		{
			foreach(var point in points)
			{
				if(!Contains(point, outerOffset))
				{
					return false;
				}
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Contains([NotNull] MepSectionRectangle other, double outerOffset = 0) => Contains(other.CornerPoints, outerOffset);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Clamps(XYZ point, XYZ proj, double outerOffset = 0)
		{
			if(proj.IsZeroLength())
			{
				throw new InvalidOperationException("Project vector is zero lenght.");
			}

			// Callers can pass any nonzero length because the vector is normalized here.
			proj = proj.Normalize();

			if(IsBothZero)
			{
				return false;
			}

			var projectLine = Line2D.CreateUnbound(Center, proj);

			var corners = new List<XYZ>
			{
				projectLine.UnboundProject(MaxX_MaxY), projectLine.UnboundProject(MinX_MaxY), projectLine.UnboundProject(MinX_MinY),
				projectLine.UnboundProject(MaxX_MinY)
			};

			// The first and last entries after sorting are taken as the ends of the rectangle's
			// span along proj.
			corners.Sort(new PointDirectionComparer(proj));

			var firstPoint = corners.First() - proj * outerOffset;
			var lastPoint = corners.Last() + proj * outerOffset;

			// The span is empty when proj runs along the axis of a round element, because all
			// corners project onto Center. That case returns false when outerOffset is 0.
			if(firstPoint.IsAlmostEqualTo(lastPoint))
			{
				return false;
			}

			var clamp = Line2D.CreateBound(firstPoint, lastPoint);
			// Example: width 2 and proj = BasisX give a span of ±1. A point at 1.5 along proj
			// fails with offset 0 and passes with offset 0.5.
			return clamp.Contains(projectLine.UnboundProject(point), LengthTolerance);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Clamps(IEnumerable<XYZ> points, XYZ proj, double outerOffset = 0)
		{
			if(proj.IsZeroLength())
			{
				throw new InvalidOperationException("Project vector is zero lenght.");
			}

			proj = proj.Normalize();

			foreach(var point in points)
			{
				if(!Clamps(point, proj, outerOffset))
				{
					return false;
				}
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Clamps([NotNull] MepSectionRectangle other, XYZ proj, double outerOffset = 0)
		{
			if(proj.IsZeroLength())
			{
				throw new InvalidOperationException("Project vector is zero lenght.");
			}

			proj = proj.Normalize();

			// The corners of the other rectangle are checked one by one. All of them must fall
			// inside this rectangle's span.
			return Clamps(other.CornerPoints, proj, outerOffset);
		}

		#region Fields

		private List<XYZ> cornerPoints;

		#endregion
	}
}
