/*
 * Static geometry helpers for Revit XYZ and UV values. They cover copying, tolerant equality and
 * ordering, direction tests such as horizontal, vertical, parallel, perpendicular, same and
 * opposite, projection of points and vectors onto lines and planes, signed distances and angles,
 * bisectors and endpoint extension. Most methods check their arguments first through the assertion
 * extensions, then compare against the shared tolerances in Constants. Projection is layered:
 * ProjectToUnboundLine feeds ShortestVectorToLine, which PointProjectToPlane uses with a line
 * along the plane normal. PointProjectToPlane in turn backs ShortestVectorToPlane,
 * DistanceFromPlane, VectorProjectToPlane, AngleFromPlane and the three-argument AngleTo. The
 * class holds no state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

using Autodesk.Revit.DB;

using Common;

using RevitCommon;

using Wintellect.PowerCollections;

namespace RevitCommon
{
  /// <summary>
  /// 提供一系列操作XYZ的公共静态方法。
  /// </summary>
  public static class XyzUtils
  {
    /// <summary>
    /// 克隆给定的UV。返回一个内容相同的UV的副本。
    /// </summary>
    /// <param name="point">克隆源。</param>
    /// <returns>一个内容相同的UV的副本。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static global::Autodesk.Revit.DB.UV Clone(global::Autodesk.Revit.DB.UV point)
    {
      point.AssertNotNull("point");
      // The result is a new UV built from the source's two components, so the returned reference
      // is never the argument itself.
      return new global::Autodesk.Revit.DB.UV(point.U, point.V);
    }

    /// <summary>
    /// 克隆给定的XYZ。返回一个内容相同的XYZ的副本。
    /// </summary>
    /// <param name="point">克隆源。</param>
    /// <returns>一个内容相同的XYZ的副本。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static global::Autodesk.Revit.DB.XYZ Clone(global::Autodesk.Revit.DB.XYZ point)
    {
      point.AssertNotNull("point");
      // As with the UV overload, a new XYZ is built from the three components instead of returning
      // the argument.
      return new global::Autodesk.Revit.DB.XYZ(point.X, point.Y, point.Z);
    }

    #region EqualsTo
    /// <summary>
    /// 用于与另一个UV判断是否“相等”。
    /// </summary>
    /// <remarks>
    /// 此方法定义的“相等”逻辑和Revit UV的==运算符的“相等”逻辑不同。
    /// </remarks>
    /// <param name="point">源。</param>
    /// <param name="other">用于比较的UV。</param>
    /// <returns>如果两个UV相等，则返回true；否则返回false。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool EqualsTo(UV point, UV other)
    {
      point.AssertNotNull("point");
      other.AssertNotNull("other");
      // Each component is tested on its own against Constants.Epsilon, so the tolerance region is
      // a square, not a circle: two UVs that differ by just under Epsilon in both U and V count as
      // equal although their distance is about 1.41 times Epsilon.
      return point.U.AlmostEquals(other.U, Constants.Epsilon)
        && point.V.AlmostEquals(other.V, Constants.Epsilon);
    }
    #endregion

    /// <summary>
    /// 判断矢量是否水平。
    /// </summary>
    /// <param name="vector">要判断的矢量。</param>
    /// <param name="tolerance">认为水平的阈值。</param>
    /// <param name="view">对应的视图。</param>
    /// <returns>如果矢量水平，返回true；否则返回false。</returns>
    /// <exception cref="ArgumentException">向量为零向量。至少要求向量为正规化的单位向量。</exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsHorizontal(XYZ vector, double tolerance, View view)
    {
      vector.AssertNotZeroVector("vector");

      // With a usable view, "horizontal" means lying in the view plane, that is, perpendicular to
      // the view direction; the tolerance argument plays no part in this branch.
      if (view != null && view.IsValidObject)
      {
        return vector.IsPerpendicularTo(view.ViewDirection);
      }
      else
      {
        // Without a view only the raw Z component is tested, and the vector is not normalized
        // first, so the tolerance is an absolute length: (10, 0, 0.05) with tolerance 0.1 counts
        // as horizontal.
        return vector.Z.IsAlmostZero(tolerance);
      }
    }

    /// <summary>
    /// 判断矢量是否垂直。
    /// </summary>
    /// <param name="vector">要判断的矢量。</param>
    /// <param name="angleTolerance">判断角度差值。</param>
    /// <param name="view">对应的视图。</param>
    /// <returns>如果矢量垂直，返回true；否则返回false。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsVertical(XYZ vector, double angleTolerance, View view)
    {
      vector.AssertNotNull("vector");
      // With a view, "vertical" means parallel to the view direction.
      if (view != null && view.IsValidObject) return vector.IsParallelTo(view.ViewDirection);
      // Without a view both X and Y must be near zero; angleTolerance is used here as a threshold
      // on raw component values, not as an angle.
      return(vector.X.IsAlmostZero(angleTolerance) && vector.Y.IsAlmostZero(angleTolerance));
    }

    #region EqualsTo
    /// <summary>
    /// 用于与另一个XYZ判断是否“相等”。
    /// 将与另一个XYZ的距离小于阈值认为是"相等"。
    /// </summary>
    /// <param name="point">源。</param>
    /// <param name="other">用于比较的XYZ。</param>
    /// <param name="tolerance">两个XYZ可判为相等的容差值。</param>
    /// <returns>如果两个XYZ相等，则返回true；否则返回false。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool EqualsTo(this XYZ point, XYZ other, double tolerance = Constants.ShortCurveTolerance)
    {
      point.AssertNotNull("point");
      other.AssertNotNull("other");
      // Unlike the UV overload, this equality is a sphere of radius tolerance around point. The
      // test uses <=, so a distance exactly equal to the tolerance still counts as equal.
      var l = point.DistanceTo(other);
      return (l <= tolerance);
    }
    #endregion

    /// <summary>
    /// 比较两个XYZ哪个在前，是判断大小关系的基础方法。比较先后是X->Y->Z。
    /// </summary>
    /// <param name="point">要比较的XYZ。</param>
    /// <param name="other">用于比较的XYZ。</param>
    /// <returns>如果前者较后者小，则返回小于0的值；相等返回0；较后者大，则大于0。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int PointCompareTo(XYZ point, XYZ other)
    {
      point.AssertNotNull("point");
      other.AssertNotNull("other");

      // Lexicographic order with X deciding first: (1,5,0) against (1,2,9) ties on X, then Y (5 >
      // 2) gives a positive result, and Z is never read.
      int ret = point.X.Compare(other.X, Constants.Epsilon);
      if (ret != 0) return ret;
      ret = point.Y.Compare(other.Y, Constants.Epsilon);
      if (ret != 0) return ret;
      return point.Z.Compare(other.Z, Constants.Epsilon);
    }

    /// <summary>
    /// 比较两个XYZ关于某个方向向量的大小关系。
    /// </summary>
    /// <param name="point">要比较的XYZ。</param>
    /// <param name="other">用于比较的XYZ。</param>
    /// <param name="direction">方向矢量。</param>
    /// <returns>如果前者较后者小，则返回小于0的值；相等返回0；较后者大，则大于0。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int PointCompareTo(XYZ point, XYZ other, XYZ direction)
    {
      point.AssertNotNull("point");
      other.AssertNotNull("other");

      direction.AssertNotZeroVector("direction");

      // Points are ordered by their dot products with the direction. The direction is not
      // normalized, so its length scales both values before Epsilon is applied: with direction
      // (0,0,2), z values 1 and 3 become 2 and 6, and a longer direction makes the tolerance
      // relatively tighter.
      return point.DotProduct(direction).Compare(other.DotProduct(direction), Constants.Epsilon);
    }

    /// <summary>
    /// 比较两个矢量关于某个矢量的大小关系。通过方向上的夹角来比较。
    /// </summary>
    /// <param name="vector">要比较的矢量。</param>
    /// <param name="other">用于比较的矢量。</param>
    /// <param name="direction">方向矢量。</param>
    /// <returns> 正数表示 
    /// vector的方向换算到direction上ge other的方向换算到direction上。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int VectorCompareTo(XYZ vector, XYZ other, XYZ direction)
    {
      vector.AssertNotNull("vector");
      other.AssertNotNull("other");
      direction.AssertNotNull("direction");

      // A zero-length direction has no angle to anything, so it is rejected before AngleTo is
      // called.
      if (direction.IsZeroLength())
      {
        throw new ArgumentException("direction");
      }

      // Only the angles to the direction are compared, so lengths do not matter. The vector closer
      // in angle to the direction is the smaller one: BasisX against BasisY with direction BasisX
      // gives 0 against PI/2, a negative result.
      var angle1 = vector.AngleTo(direction);
      var angle2 = other.AngleTo(direction);

      return angle1.Compare(angle2, Constants.Epsilon);
    }

    /// <summary>
    /// 比较两个向量的关系。依次比较与Y轴、Z轴、X轴的夹角，夹角较大的较大。
    /// </summary>
    /// <param name="vector">要比较的矢量。</param>
    /// <param name="other">用于比较的矢量。</param>
    /// <returns>如果前者较后者小，则返回小于0的值；相等返回0；较后者大，则大于0。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int VectorComparePositiveTo(XYZ vector, XYZ other)
    {
      vector.AssertNotNull("vector");
      other.AssertNotNull("other");

      // Ties are broken in the order Y, Z, X. For BasisX against BasisZ, both are PI/2 from Y;
      // then BasisX is PI/2 from Z while BasisZ is 0, so BasisX is the larger and the result is
      // positive.
      var angle1 = vector.AngleTo(
        XYZ.BasisY);
      var angle2 = other.AngleTo(
        XYZ.BasisY);

      int ret = angle1.Compare(angle2, Constants.Epsilon);
      if (ret != 0) return ret;

      angle1 = vector.AngleTo(//0-PI
        XYZ.BasisZ);
      angle2 = other.AngleTo(//0-PI
        XYZ.BasisZ);
      ret = angle1.Compare(angle2, Constants.Epsilon);
      if (ret != 0) return ret;

      angle1 = vector.AngleTo(//0-PI
        XYZ.BasisX);
      angle2 = other.AngleTo(//0-PI
        XYZ.BasisX);
      return angle1.Compare(angle2, Constants.Epsilon);

    }

    /// <summary>
    /// 计算两个向量间的无向夹角
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double LineAngleTo(this XYZ vector, XYZ other)
    {
      // Each vector becomes a bound line from the origin, so a zero vector gives a degenerate line
      // that CreateBound does not accept. Comparing lines drops the sense of each vector, which is
      // why IsParallel built on this accepts opposite vectors.
      var l1 = Line.CreateBound(XYZ.Zero, vector);
      var l2 = Line.CreateBound(XYZ.Zero, other);
      return l1.AngleTo(l2);
    }

    /// <summary>
    /// 将矢量绕着另一个矢量，使用右手定则判定方向进行旋转指定的角度。
    /// </summary>
    /// <param name="vector">要旋转的矢量。</param>
    /// <param name="other">旋转基准矢量。</param>
    /// <param name="angle">绕着旋转轴旋转的角度，使用右手定则判定方向。</param>
    /// <returns>旋转之后的矢量。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ RotateTo(XYZ vector, XYZ other, double angle)
    {
      // For parallel vectors the cross product below is zero and gives no rotation axis, so that
      // case is rejected first.
      if (vector.IsParallelTo(other))
      {
        throw new ArgumentException("旋转的两向量共线。");
      }
      // The axis is vector × other. A positive angle therefore turns vector toward other within
      // the plane they span.
      var axis = vector.CrossProduct(other);
      var matrix = Transform.CreateRotation(axis, angle);
      // OfVector applies only the rotation part of the transform, so the result keeps the length
      // of the input vector.
      return matrix.OfVector(vector);
    }

    /// <summary>
    /// 判断向量是否＂向上＂。
    /// </summary>
    /// <remarks>
    /// Z分量为正数，且Z分量平方与XY分量平方和之比大于0.3时返回true；否则返回false。
    /// </remarks>
    /// <param name="vector">向量。</param>
    /// <returns>如果向量向上，返回true；否则返回false。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsUpward(XYZ vector)
    {
      // The test asks for Z² / (X² + Y²) > 0.3, which is an elevation above roughly 28.7 degrees.
      // For (1,0,1) the ratio is 1, so it counts as upward. A purely vertical vector gives d1 = 0
      // and a ratio of +Infinity, so it also passes.
      double d1 = vector.X * vector.X + vector.Y * vector.Y;
      double d2 = vector.Z * vector.Z;
      return vector.Z.IsPositive() && 0.3 < (d2 / d1);
    }

    /// <summary>
    /// 判断向量是否＂向下＂。
    /// </summary>
    /// <remarks>
    /// Z分量为负数，且Z分量平方与XY分量平方和之比大于0.3时返回true；否则返回false。
    /// </remarks>
    /// <param name="vector">向量。</param>
    /// <returns>如果向量向下，返回true；否则返回false。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsDownward(XYZ vector)
    {
      // This mirrors IsUpward with the sign of Z reversed. (1,0,-1) has ratio 1 and negative Z, so
      // it counts as downward.
      double d1 = vector.X * vector.X + vector.Y * vector.Y;
      double d2 = vector.Z * vector.Z;
      return vector.Z.IsNegative() && 0.3 < (d2 / d1);
    }

    /// <summary>
    /// 取剖面视图下X轴。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ GetSectionBasisX(XYZ vector)
    {
      // Crossing a vertical vector with BasisZ would give a zero vector, so the vertical case
      // returns BasisX instead. Otherwise, for example, (0,1,0) × BasisZ = (1,0,0).
      if (vector.IsVertical()) return XYZ.BasisX;
      return vector.CrossProduct(XYZ.BasisZ).Normalize();
    }

    /// <summary>
    /// 取剖面视图下Z轴。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ GetSectionBasisZ(XYZ vector)
    {
      var sectionX = vector.GetSectionBasisX();
      // The section Z axis is section X × vector. For vector (0,1,0) this is (1,0,0) × (0,1,0) =
      // (0,0,1), pointing up. The input vector need not be unit length because the result is
      // normalized.
      return sectionX.CrossProduct(vector).Normalize();
    }

    /// <summary>
    /// 取给定XYZ的各坐标分之的绝对值后得到的新的XYZ。
    /// </summary>
    /// <param name="vector">给定XYZ。</param>
    /// <returns>取给定XYZ的各坐标分之的绝对值后得到的新的XYZ。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ Abs(XYZ vector)
    {
      return new XYZ(Math.Abs(vector.X), Math.Abs(vector.Y), Math.Abs(vector.Z));
    }

    #region GetDistinctPoints
    /// <summary>
    /// 给定点集，返回去掉重叠点后的点集。
    /// </summary>
    /// <param name="pnts">给定点集。</param>
    /// <returns>返回去掉重叠点后的点集。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static IEnumerable<XYZ> DistinctPoints(IEnumerable<XYZ> pnts)
    {
      // This is a pairwise O(n²) scan that keeps a point only when no later point is almost equal
      // to it. Among near-duplicates the last occurrence survives, and survivors keep their input
      // order: [A, B, A'] with A ≈ A' gives [B, A'].
      var ret = new List<XYZ>();
      var tmpPnts = pnts.ToArray();
      for (int i = 0; i < tmpPnts.Length; i++)
      {
        bool bFind = false;
        for (int j = i + 1; j < tmpPnts.Length; j++)
        {
          if (tmpPnts[i].IsAlmostEqualTo(tmpPnts[j]))
          {
            bFind = true;
            break;
          }
        }
        if (!bFind)
        {
          ret.Add(tmpPnts[i]);
        }
      }
      return ret;
    }
    #endregion

    /// <summary>
    /// 勘探设计人员的”正面“。
    /// </summary>
    /// <remarks>
    /// 和由摄像机确定的”正面“不同，此处给出的是真实的绝对方向意义上的”正面“。
    /// </remarks>
    /// <param name="vector">参照向量。</param>
    /// <returns>勘探设计人员的”正面“。</returns>
    /// <exception cref="ArgumentException">向量为零向量。</exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ SurveyFront(XYZ vector)
    {
      // The sign is chosen so that the first nonzero component, checked in the order Z, Y, X, is
      // positive: (1,0,-2) becomes (-1,0,2), and (-3,0,0) becomes (3,0,0).
      vector.AssertNotZeroVector("vector");
      if (vector.Z.IsPositive()) return vector;
      if (vector.Z.IsNegative()) return -vector;
      if (vector.Y.IsPositive()) return vector;
      if (vector.Y.IsNegative()) return -vector;
      if (vector.X.IsPositive()) return vector;
      if (vector.X.IsNegative()) return -vector;
      return vector;
    }

    /// <summary>
    /// 计算XYZ集合的均点，XYZ集合不能为空。
    /// </summary>
    /// <param name="points">XYZ集合。</param>
    /// <returns>集合的均值点。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ AverageCenter(IEnumerable<XYZ> points)
    {
      points.AssertNotNull("points");
      // The null check enumerates points once and the summing loop enumerates it again, so the
      // sequence must be re-enumerable and must yield the same items both times.
      if (!points.All(a => a != null))
        throw new Exception("集合中存在空值。集合变量名：points");
      XYZ point = null;
      int count = 0;
      foreach (var p in points)
      {
        if (point == null)
        {
          point = p;
        }
        else
        {
          point = point + p;
        }
        count++;
      }
      // An empty sequence leaves point null, so the method returns null instead of dividing by
      // zero. For (0,0,0) and (2,4,6) the sum is (2,4,6) and the count is 2, giving (1,2,3).
      return point == null ? null : point / count;
    }

    /// <summary>
    /// 判断两个矢量是否垂直。
    /// </summary>
    /// <param name="x">第一个矢量。</param>
    /// <param name="y">第二个矢量。</param>
    /// <returns>如果两个矢量垂直，则返回true；否则返回false。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsPerpendicular(XYZ x, XYZ y)
    {
      x.AssertNotZeroVector("x");
      y.AssertNotZeroVector("y");

      double ad = x.AngleTo(y);
      // The test measures how far the angle is from PI/2 and requires that gap to be below
      // Constants.AngleTolerance.
      double tmp = Math.Abs(Math.PI / 2 - Math.Abs(ad));
      return tmp.LessThan(Constants.AngleTolerance, Constants.Epsilon);
    }

    /// <summary>
    /// 判断两个矢量是否平行。
    /// </summary>
    /// <param name="x">第一个矢量。</param>
    /// <param name="y">第二个矢量。</param>
    /// <param name="angleTolerance">判断角度阈值。</param>
    /// <returns>如果两个矢量平行，则返回true；否则返回false。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsParallel(this XYZ x, XYZ y,
      double angleTolerance = Constants.AngleTolerance)
    {
      x.AssertNotZeroVector("x");
      y.AssertNotZeroVector("y");

      // The undirected line angle is used here, so opposite vectors count as parallel. An angle
      // exactly at the tolerance is accepted, because only "greater than" fails.
      var angle = x.LineAngleTo(y);
      return !angle.GreaterThan(angleTolerance, Constants.Epsilon);
    }

    /// <summary>
    /// 判断该矢量是否与给定直线平行。
    /// </summary>
    /// <param name="vec">矢量。</param>
    /// <param name="l">准备与之比较的直线。</param>
    /// <returns>如果矢量平行于直线，则返回true；否则返回false。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsParallel(XYZ vec, Line l)
    {
      vec.AssertNotZeroVector("vec");
      // The check is delegated to the line's direction, using the vector overload with its default
      // angle tolerance.
      return IsParallel(vec, l.Direction);
    }

    /// <summary>
    /// 判断该矢量是否与给定的平面平行，也就是判断矢量是否垂直于平面法线。
    /// </summary>
    /// <param name="vec">矢量。</param>
    /// <param name="pln">准备与之比较的平面。</param>
    /// <returns>如果矢量平行于平面，则返回true；否则返回false。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsParallel(XYZ vec, Plane pln)
    {
      vec.AssertNotZeroVector("vec");
      // A vector is parallel to a plane when it is perpendicular to the plane's normal.
      return IsPerpendicular(vec, pln.Normal);
    }

    /// <summary>
    /// 判定两个矢量是否同向。
    /// </summary>
    /// <param name="x">第一个矢量。</param>
    /// <param name="y">第二个矢量。</param>
    /// <returns>如果两个矢量平行且同向，则返回true；否则返回false。</returns>   
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsSameDirection(XYZ x, XYZ y)
    {
      x.AssertNotZeroVector("x");
      y.AssertNotZeroVector("y");

      // Unlike IsParallel, this uses the directed angle, so opposite vectors give PI and fail the
      // test.
      double ad = x.AngleTo(y);
      var tmp = ad.GreaterThan(Constants.AngleTolerance, Constants.Epsilon);
      return !tmp;
    }

    /// <summary>
    /// 判定两个矢量是否异方向,也就是是否平行且方向相反。
    /// </summary>
    /// <param name="x">第一个矢量。</param>
    /// <param name="y">第二个矢量。</param>
    /// <returns>如果两个矢量平行且方向相反，则返回true；否则返回false。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsOppositeDirection(XYZ x, XYZ y)
    {
      // Negating y turns "opposite" into "same", so both methods share one tolerance rule.
      return IsSameDirection(x, -y);
    }

    /// <summary>
    /// 计算参照自旋转（RSR）。
    /// </summary>
    /// <remarks>
    /// 参照自旋机制(RSR)。以主轴和参照轴和参照侧方向三条线为参考来自动换算侧方向的机制。
    /// </remarks>
    /// <param name="mainAxis">主轴。</param>
    /// <param name="refAxis">参照轴。</param>
    /// <param name="refDir">参照侧方向。</param>
    /// <returns>根据三个轴矢量换算出的侧方向。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static XYZ ReferSelfRotation(XYZ mainAxis, XYZ refAxis, XYZ refDir)
    {
      mainAxis.AssertNotZeroVector("mainAxis");
      refAxis.AssertNotZeroVector("refAxis");
      refDir.AssertNotZeroVector("refDir");

      // When the reference axis and reference direction are parallel, the triple product below is
      // zero and there is no side direction to derive, so the call fails.
      if (refAxis.IsParallelTo(refDir))
      {
        throw new InvalidOperationException("计算参照自旋转时，参照轴与参照侧方向平行，无法换算侧方向");
      }

      // refAxis × (refDir × refAxis) is the part of refDir perpendicular to refAxis, scaled by
      // refAxis's squared length. For refAxis (0,0,1) and refDir (1,0,1) it gives (1,0,0).
      var rightDir = refAxis.CrossProduct(refDir.CrossProduct(refAxis));
      if (mainAxis.IsParallelTo(refAxis))
      {
        // When the main axis is parallel to the reference axis, the reference side direction is
        // used as it is, without normalizing.
        return rightDir;
      }

      using (var l1 = Line.CreateUnbound(XYZ.Zero, mainAxis))
      using (var l2 = Line.CreateUnbound(XYZ.Zero, refAxis))
      using (var bPlane = l1.GetBisectorPlane(l2))
      {
        // Otherwise the side direction is projected onto the bisector plane of the two axes, then
        // its component along mainAxis is removed by the same triple product. The result is
        // normalized, so it is perpendicular to the main axis.
        var bp = rightDir.VectorProject(bPlane);
        return mainAxis.CrossProduct(bp.CrossProduct(mainAxis)).Normalize();
      }
    }

    /// <summary>
    /// 判断锚定向量与一个管线对象的无尽方向是否互相垂直。
    /// </summary>
    /// <param name="vec">要判断的向量。</param>
    /// <param name="e">一个具体的管线对象。</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsOrthogonalTo(XYZ vec, MEPCurve e)
    {
      vec.AssertNotZeroVector("vec");
      e.AssertNotNullAndValid("e");
      // An insulation or lining element is replaced by its host, so the direction and shape tests
      // below read the host pipe or duct.
      if ((object)e is InsulationLiningBase)
      {
        e = ((object)e as InsulationLiningBase).GetHost();
      }
      // A vector running along the curve is never orthogonal to it.
      if (vec.IsParallelTo(e.GetDirectionVector())) return false;
      // For a round element any vector that is not parallel to the run is accepted. Otherwise the
      // vector must be perpendicular to one of the element's own directions.
      if (e.IsRound()) return true;
      var isOrthogonal = e.GetSelfDirections().Values.Any(a => a.IsPerpendicularTo(vec));

      return isOrthogonal;
    }

    /// <summary>
    /// 点到无界直线的投影坐标。
    /// </summary>
    /// <param name="point">给定点。</param>
    /// <param name="line">无界直线。</param>
    /// <returns>点到直线的投影坐标。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ ProjectToUnboundLine(XYZ point, Line line)
    {
      // The projection is made on an unbound copy, so the foot point is not clamped to the
      // segment's endpoints. The copy is disposed afterwards.
      using (Line unbound = line.GetUnbound())
      {
        IntersectionResult ur = unbound.Project(point);
        return ur.XYZPoint;
      }
    }

    /// <summary>
    /// 点到直线的投影坐标，如果恰好落在直线上则返回该点到直线上的投影坐标，否则返回null。
    /// </summary>
    /// <param name="point">给定点。</param>
    /// <param name="line">直线。</param>
    /// <returns>点到直线的投影坐标，如果恰好落在直线上则返回该点到直线上的投影坐标，否则返回null。</returns>
    /// <exception cref="ArgumentNullException">point为null。</exception>
    /// <exception cref="ArgumentException">line为非bounding对象。</exception>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ ProjectToBoundLine(XYZ point, Line line)
    {
      point.AssertNotNull("point");
      line.AssertBound("line");

      var pnt = ProjectToUnboundLine(point, line);
      // For segment (0,0,0)–(10,0,0) and point (12,3,0), the foot (12,0,0) lies outside the
      // segment, so the result is null.
      return line.InsideContains(pnt) ? pnt : null;
    }

    /// <summary>
    /// 点到无界平面的投影坐标。
    /// </summary>
    /// <param name="point">给定点。</param>
    /// <param name="plane">无界平面。</param>
    /// <returns>点到无界平面的投影坐标。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ PointProjectToPlane(XYZ point, Plane plane)
    {
      // The point's offset from the line through the origin along the normal is its in-plane
      // offset, and adding that offset to the origin gives the projection.
      using (var l = Line.CreateUnbound(plane.Origin, plane.Normal))
      {
        // A point on the normal line projects to the origin itself, so the origin is returned
        // directly.
        if (l.Distance(point).IsAlmostZero())
        {
          return plane.Origin;
        }
        var v = ShortestVectorToLine(point, l);
        // ShortestVectorToLine gives the foot minus the point, so subtracting it adds the in-plane
        // offset back. For origin (0,0,0), normal Z and point (3,4,5): v = (-3,-4,0), and the
        // result is (3,4,0).
        return plane.Origin - v;
      }
    }

    /// <summary>
    /// 矢量到平面的投影矢量。
    /// </summary>
    /// <param name="v">矢量。</param>
    /// <param name="p">平面。</param>
    /// <returns>矢量到平面的投影矢量。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ VectorProjectToPlane(XYZ v, Plane p)
    {
      v.AssertNotZeroVector("v");
      // A vector along the normal would project to a zero vector, so that case is rejected.
      if (IsParallel(v, p.Normal))
      {
        throw new InvalidOperationException("Cannot project Vector to Plane if they are perpendicular.");
      }

      // Projection onto a plane is affine, so the difference between the projections of a base
      // point and base + v does not depend on which base point is used.
      var origin = new XYZ(1000, 1000, 1000);
      var last = origin + v;
      var pOrigin = PointProjectToPlane(origin, p);
      var pLast = PointProjectToPlane(last, p);
      var result = pLast - pOrigin;
      return result;
    }

    /// <summary>
    /// 矢量与平面之间的夹角。 
    /// </summary>
    /// <param name="vector">矢量。</param>
    /// <param name="plane">平面。</param>
    /// <returns>矢量与平面之间的夹角。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double AngleFromPlane(XYZ vector, Plane plane)
    {
      vector.AssertNotZeroVector("vector");
      plane.AssertNotNull("plane");
      double angle = 0;
      XYZ origin = plane.Origin;
      XYZ pointStart = origin + vector;
      XYZ pointEnd = PointProjectToPlane(pointStart, plane);
      #region Skip, if no angle
      // If the tip already lies in the plane, the vector lies in the plane and the angle is 0.
      if (pointEnd.IsAlmostEqualTo(pointStart))
      {
        return 0;
      }
      // If the tip projects onto the origin, the vector runs along the normal, so the magnitude is
      // PI/2.
      if (pointEnd.IsAlmostEqualTo(origin))
      {
        angle = Math.PI / 2;
      }
      else
      {
        var v = pointEnd - origin;
        angle = v.AngleTo(vector);
      }
      #endregion
      var direction = pointStart - pointEnd;
      // The sign follows the side of the plane: for normal Z, vector (1,0,1) gives +PI/4 and
      // (1,0,-1) gives -PI/4.
      if (direction.IsOppositeDirection(plane.Normal))
      {
        angle = -angle;
      }

      return angle;
    }

    /// <summary>
    /// 计算两点在指定方向上的距离。
    /// </summary>
    /// <param name="point1">点1。</param>
    /// <param name="point2">点2。</param>
    /// <param name="vector">指定方向。</param>
    /// <returns>两点在指定方向上的距离。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double DistanceOnVector(XYZ point1, XYZ point2, XYZ vector)
    {
      point1.AssertNotNull("point1");
      point2.AssertNotNull("point2");
      vector.AssertNotZeroVector("vector");

      var l = Line.CreateUnbound(point1, vector);
      // The result is the distance from point1 to the foot of point2 on the line through point1
      // along vector, so the sign is lost. With vector X, point2 (3,4,0) and (-3,4,0) both give 3.
      XYZ pj = ProjectToUnboundLine(point2, l);
      return point1.DistanceTo(pj);
    }

    /// <summary>
    /// 计算点到平面的距离。
    /// </summary>
    /// <param name="pnt">点。</param>
    /// <param name="pln">平面。</param>
    /// <returns>点到平面的距离。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double DistanceFromPlane(XYZ pnt, Plane pln)
    {
      pnt.AssertNotNull("pnt");
      pln.AssertNotNull("pln");

      // Negating the shortest vector gives the vector from the plane to the point, and its sense
      // against the normal sets the sign. For plane z=0 with normal Z, point (1,1,-2) gives -2.
      var vec = -ShortestVectorToPlane(pnt, pln);
      if (vec.IsZeroLength()) return 0;
      return vec.IsSameDirectionAs(pln.Normal) ? vec.GetLength() : -vec.GetLength();
    }

    /// <summary>
    /// 计算一点到直线的最短矢量。
    /// </summary>
    /// <param name="pnt">点。</param>
    /// <param name="l">直线。</param>
    /// <returns>一点到直线的最短矢量。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ ShortestVectorToLine(XYZ pnt, Line l)
    {
      // The vector points from pnt to the line, so pnt plus this vector lies on the line.
      return ProjectToUnboundLine(pnt, l) - pnt;
    }

    /// <summary>
    /// 计算一点到平面的最短矢量。
    /// </summary>
    /// <param name="pnt">点。</param>
    /// <param name="pln">平面。</param>
    /// <returns>一点到平面的最短矢量。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ ShortestVectorToPlane(XYZ pnt, Plane pln)
    {
      // The vector points from pnt toward the plane, the same convention as ShortestVectorToLine.
      return PointProjectToPlane(pnt, pln) - pnt;
    }

    /// <summary>
    /// 计算两个向量的角平分矢量。
    /// </summary>
    /// <param name="v1">向量1。</param>
    /// <param name="v2">向量2。</param>
    /// <param name="vertical">两矢量所在平面的法平面上的垂直于角平分线的单位化向量。</param>
    /// <returns>两个向量的角平分矢量。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static XYZ Bisector(XYZ v1, XYZ v2, out XYZ vertical)
    {
      v1.AssertNotZeroVector("v1");
      v2.AssertNotZeroVector("v2");
      // For parallel inputs either the sum or the difference of the unit vectors below would be
      // zero, so they are rejected.
      if (v1.IsParallelTo(v2))
      {
        throw new InvalidOperationException("两个平行的向量不能确定他们的角平分向量");
      }
      // Normalizing first keeps the bisector from leaning toward the longer vector: (2,0,0) and
      // (0,3,0) give a bisector of (1,1,0)/√2.
      var v1U = v1.Normalize();
      var v2U = v2.Normalize();
      var ret = (v1U + v2U).Normalize();
      // For unit vectors (a+b)·(b−a) = |b|² − |a|² = 0, so vertical is perpendicular to the
      // bisector. In the example above it is (-1,1,0)/√2.
      vertical = (v2U - v1U).Normalize();
      return ret;
    }

    /// <summary>
    /// 计算从v1到v2的有向角度。返回弧度值（-PI～+PI）。
    /// </summary>
    /// <param name="v1">起始矢量。</param>
    /// <param name="v2">终止矢量。</param>
    /// <param name="axis">垂直法向。</param>
    /// <returns>一个矢量到另一个矢量的有向角度。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double AngleTo(XYZ v1, XYZ v2, XYZ axis)
    {
      v1.AssertNotNull("v1");
      v2.AssertNotNull("v2");
      axis.AssertNotNull("axis");
      v1.AssertNotZeroVector("v1");
      v2.AssertNotZeroVector("v2");
      axis.AssertNotZeroVector("axis");


      // A vector parallel to the axis projects to a zero vector on the axis plane and has no
      // in-plane angle.
      if (IsParallel(v1, axis) || IsParallel(v2, axis))
      {
        throw new InvalidOperationException("Vector cannot be parallel to axis.");
      }
      using (var p = PlaneRevit.CreateByNormalAndOrigin(axis, XYZ.Zero))
      {
        // Both vectors are projected onto the plane through the origin normal to the axis, so only
        // their turning about the axis is measured.
        var t1 = PointProjectToPlane(XYZ.Zero + v1, p) - XYZ.Zero;
        var t2 = PointProjectToPlane(XYZ.Zero + v2, p) - XYZ.Zero;
        // Near-same directions return 0. Near-opposite directions return +PI, never -PI.
        if (IsSameDirection(t1, t2))
        {
          return 0;
        }
        // 处理方向相反的情况
        if (IsOppositeDirection(t1, t2))
        {
          return Math.PI;
        }
        double angle = t1.AngleTo(t2);
        // The sign follows the right-hand rule about the axis. With axis Z, v1 = X and v2 = Y the
        // cross product is +Z, giving +PI/2. Swapping v1 and v2 gives -PI/2.
        if (IsSameDirection(t1.CrossProduct(t2), axis))
        {
          return angle;
        }
        return -angle;
      }
    }

    /// <summary>
    /// 沿着主矢量从主开始点延长一定距离（有可能是负数）。
    /// </summary>
    /// <param name="point1">主开始点</param>
    /// <param name="point2">主结束点。</param>
    /// <param name="extend">延长距离。</param>
    /// <returns>延长后的主结束点。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ Extend(XYZ point1, XYZ point2, double extend)
    {
      point1.AssertNotNull("point1");
      point2.AssertNotNull("point2");
      // Points within Constants.ShortCurveTolerance of each other, the EqualsTo default, give no
      // usable direction and are rejected.
      if (point1.EqualsTo(point2))
      {
        throw new ArgumentException("给定的两点不能相同。");
      }
      if (extend.IsAlmostZero())
      {
        return point2;
      }
      var v = (point2 - point1).Normalize();
      // Only point2 moves, along the direction from point1 to point2. From (0,0,0) to (10,0,0),
      // extend 2 gives (12,0,0), and -3 gives (7,0,0).
      return point2 + (v * extend);
    }

    /// <summary>
    /// 沿着主矢量以两端为起点各自延长一定距离（有可能是负数）。
    /// </summary>
    /// <param name="point1">主开始点。</param>
    /// <param name="point2">主结束点。</param>
    /// <param name="extend1">延长主开始点距离。</param>
    /// <param name="extend2">延长主结束点距离。</param>
    /// <returns>延长后的主开始点和主结束点的对偶。</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Pair<XYZ, XYZ> Extend(XYZ point1, XYZ point2, double extend1, double extend2)
    {
      point1.AssertNotNull("point1");
      point2.AssertNotNull("point2");
      if (point1.EqualsTo(point2))
      {
        throw new ArgumentException("给定的两点不能相同。");
      }
      var v = (point2 - point1).Normalize();
      // Positive values push each end outward: point1 moves back against v and point2 forward
      // along it. With ends (0,0,0) and (10,0,0) and extensions 1 and 2, the new ends are (-1,0,0)
      // and (12,0,0).
      var a = extend1.IsAlmostZero() ? point1 : point1 - (v * extend1);
      var b = extend2.IsAlmostZero() ? point2 : point2 + (v * extend2);
      return Common.Pair.Create(a, b);
    }
  }
}
