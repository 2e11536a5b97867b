/*
 * Answers direction questions about Revit XYZ vectors and derives new vectors from them. Most
 * methods first reject zero vectors with AssertNotZeroVector. They then reduce the question to the
 * angle from XYZ.AngleTo, which lies in [0, π] and carries no sign, and compare that angle with a
 * tolerance. The tests build on each other: IsOppositeDirection negates one input and calls
 * IsSameDirection, and the horizontal and vertical checks compare against BasisZ or a view
 * direction. The bisector and mirroring helpers make unbound lines through the origin, take their
 * bisector plane, and reflect or project across it.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
  public static class XyzVectorUtils
  {
    /// <summary>
    /// 判断两个向量是否同向。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsSameDirection(XYZ vector1, XYZ vector2, double angleTolerance)
    {
      vector1.AssertNotZeroVector(nameof(vector1));
      vector2.AssertNotZeroVector(nameof(vector2));
      // An angle near zero means the same direction; e.g. (1,0,0) and (2,0.001,0) make about
      // 0.0005 rad.
      return DoubleUtils.IsAlmostZero(vector1.AngleTo(vector2), angleTolerance);
    }

    /// <summary>
    /// 判断两个向量是否反方向。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsOppositeDirection(XYZ vector1, XYZ vector2, double angleTolerance)
    {
      // Negating the second vector turns an angle near π into one near zero.
      return IsSameDirection(vector1, -vector2, angleTolerance);
    }

    /// <summary>
    /// 判断该向量是否与另一个向量垂直。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsPerpendicular(this XYZ vector, XYZ other, double angleTolerance)
    {
      vector.AssertNotZeroVector(nameof(vector));
      other.AssertNotZeroVector(nameof(other));
      return AngleUtils.IsRightAngle(vector.AngleTo(other), angleTolerance);
    }

    /// <summary>
    /// 计算两向量是否平行。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsParallel(XYZ vector1, XYZ vector2, double angleTolerance)
    {
      vector1.AssertNotZeroVector(nameof(vector1));
      vector2.AssertNotZeroVector(nameof(vector2));
      var angle = vector1.AngleTo(vector2);
      // Accepts both senses: an angle near 0 (same direction) or near π (opposite).
      return DoubleUtils.IsAlmostZero(angle, angleTolerance) || DoubleUtils.AlmostEquals(angle, Math.PI, angleTolerance);
    }

    /// <summary>
    /// 判断向量是否垂直于平面法向量。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsParallel(XYZ vector, Plane pln, double angleTolerance)
    {
      vector.AssertNotZeroVector(nameof(vector));
      pln.AssertNotNull(nameof(pln));
      // A vector lies along a plane exactly when it is perpendicular to that plane's normal.
      return IsPerpendicular(vector, pln.Normal, angleTolerance);
    }

    /// <summary>
    /// 计算两个向量的角平分向量。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ GetBisector(XYZ vector1, XYZ vector2, double angleTolerance)
    {
      vector1.AssertNotZeroVector(nameof(vector1));
      vector2.AssertNotZeroVector(nameof(vector2));

      // Opposite vectors sum to nearly zero, which has no direction to normalize, so they are
      // rejected first.
      if (IsOppositeDirection(vector1, vector2, angleTolerance))
      {
        throw new ArgumentException("两个向量方向相反，不能计算角平分向量。");
      }
      var vectorNormal1 = vector1.Normalize();
      var vectorNormal2 = vector2.Normalize();

      // Normalizing both inputs first makes the sum bisect the angle whatever their lengths; e.g.
      // (2,0,0) and (0,5,0) become (1,0,0)+(0,1,0), normalized to about (0.707,0.707,0).
      var vectorSum = (vectorNormal1 + vectorNormal2).Normalize();

      return vectorSum;
    }

    /// <summary>
    /// 获取万向节驱动中从动轴指向的向量。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ GetCardanVector(XYZ vectorOnAxis1, XYZ axis1, XYZ axis2, double angleTolerance)
    {
      vectorOnAxis1.AssertNotZeroVector(nameof(vectorOnAxis1));
      axis1.AssertNotZeroVector(nameof(axis1));
      axis2.AssertNotZeroVector(nameof(axis2));
      var angle1To2 = Math.Abs(axis1.AngleTo(axis2));
      // Axes pointing the same way: the input is returned negated.
      if (angle1To2 < angleTolerance)
      {
        return -vectorOnAxis1;
      }
      // Axes pointing opposite ways: the input is returned unchanged.
      if (Math.Abs(angle1To2 - Math.PI) < angleTolerance)
      {
        return vectorOnAxis1;
      }
      var line1 = Line.CreateUnbound(XYZ.Zero, axis1);
      var line2 = Line.CreateUnbound(XYZ.Zero, axis2);
      var plnBisector = line1.GetBisectorPlane(line2, angleTolerance);

      // The reflection is across the plane that GetBisectorPlane returns for the two axis lines
      // through the origin.
      var mirror = Transform.CreateReflection(plnBisector);

      var vectorOnAxis2 = mirror.OfVector(vectorOnAxis1);
      return vectorOnAxis2;
    }

#pragma warning disable IDE0051 // 删除未使用的私有成员
    /// <summary>
    /// 计算在平面上的两向量在平面上的旋转角
    /// 朝 vector2 旋转时，角度计算为正，反之为负。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Obsolete("保留返回 (-PI, PI] 区间内的弧度值的实现")]
    public static double AngleOnPlaneTo2(XYZ vector1, XYZ vector2, XYZ axis)
    {
      vector1.AssertNotZeroVector(nameof(vector1));
      vector2.AssertNotZeroVector(nameof(vector2));
      axis.AssertNotZeroVector(nameof(axis));

      // A vector along the axis would project to a zero vector, which the direction checks below
      // reject, so it is refused up front.
      if (IsParallel(vector1, axis, 0.0001745329251994328) ||
        IsParallel(vector2, axis, 0.0001745329251994328))
      {
        throw new ParallelException("向量与轴平行，无法计算向量绕轴角度");
      }

      // The plane through the origin with normal axis is disposed when the block ends.
      using (Plane plane = PlaneRevit.CreateByNormalAndOrigin(axis, XYZ.Zero))
      {
        // Adding and then subtracting XYZ.Zero turns the vector into a point and back, so the
        // point projection helper serves for vectors.
        XYZ proj1 = XyzPointUtils.PointProjectOnPlane(XYZ.Zero + vector1, plane) - XYZ.Zero;
        XYZ proj2 = XyzPointUtils.PointProjectOnPlane(XYZ.Zero + vector2, plane) - XYZ.Zero;

        if (IsSameDirection(proj1, proj2, 0.0001745329251994328))
        {
          return 0;
        }

        if (IsSameDirection(proj1, -proj2, 0.0001745329251994328))
        {
          return Math.PI;
        }

        var initAngle = proj1.AngleTo(proj2);
        // AngleTo gives no sign, so the cross product's alignment with axis supplies it; e.g. with
        // axis BasisZ, proj1 X and proj2 Y cross to +Z and give π/2, and swapping the inputs gives
        // -π/2.
        if (IsSameDirection(proj1.CrossProduct(proj2), axis, 0.0001745329251994328))
        {
          return initAngle;
        }

        return -initAngle;
      }
    }
#pragma warning restore IDE0051 // 删除未使用的私有成员

    /// <summary>
    /// 判断该向量是否水平。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsHorizontal(XYZ vector, double angleTolerance)
    {
      vector.AssertNotZeroVector(nameof(vector));
      angleTolerance.AssertPositive(nameof(angleTolerance));
      // Horizontal here means perpendicular to the global Z axis.
      return IsPerpendicular(vector, XYZ.BasisZ, angleTolerance);
    }

    /// <summary>
    /// 判断该向量是否垂直于视图显示方向。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [Obsolete("不需要封装成方法。")]
    public static bool IsViewHorizontal(XYZ vector, View view, double angleTolerance)
    {
      vector.AssertNotZeroVector(nameof(vector));
      view.AssertNotNullAndValid(nameof(view));
      angleTolerance.AssertPositive(nameof(angleTolerance));
      return IsPerpendicular(vector, view.ViewDirection, angleTolerance);
    }

    /// <summary>
    /// 判断该向量是否垂直。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsVertical(XYZ vector, double angleTolerance)
    {
      vector.AssertNotZeroVector(nameof(vector));
      angleTolerance.AssertPositive(nameof(angleTolerance));
      // Vertical accepts both up and down, i.e. parallel to Z in either sense.
      return IsParallel(vector, XYZ.BasisZ, angleTolerance);
    }

    /// <summary>
    /// 判断向量是否平行于视图显示方向。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool IsViewVertical(XYZ vector, View view, double angleTolerance)
    {
      vector.AssertNotZeroVector(nameof(vector));
      view.AssertNotNullAndValid(nameof(view));
      angleTolerance.AssertPositive(nameof(angleTolerance));
      // Counts a vector pointing either toward or away from the viewer along ViewDirection.
      return IsParallel(vector, view.ViewDirection, angleTolerance);
    }

    /// <summary>
    /// 比较两个向量的大小。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int VectorCompareTo(XYZ vector, XYZ other, XYZ direction)
    {
      vector.AssertNotZeroVector(nameof(vector));
      other.AssertNotZeroVector(nameof(other));
      direction.AssertNotZeroVector(nameof(direction));

      // Vectors are ordered by their angle to direction, not by length, with Constants.Epsilon as
      // the comparison tolerance.
      var angle = vector.AngleTo(direction);
      var angle2 = other.AngleTo(direction);

      return Common.DoubleExtensions.Compare(angle, angle2, Constants.Epsilon);
    }

    /// <summary>
    /// 比较两个向量的大小。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int VectorComparePositiveTo(XYZ vector, XYZ other)
    {
      vector.AssertNotZeroVector(nameof(vector));
      other.AssertNotZeroVector(nameof(other));

      // The keys are tried in order: the angle to Y, then to Z, then to X, and a later axis only
      // breaks ties. E.g. (0,0,1) and (1,0,0) both make π/2 with Y, so their Z angles, 0 and π/2,
      // decide.
      var angle = vector.AngleTo(XYZ.BasisY);
      var angle2 = other.AngleTo(XYZ.BasisY);

      var cmp = Common.DoubleExtensions.Compare(angle, angle2, Constants.Epsilon);
      if (cmp != 0)
      {
        return cmp;
      }

      angle = vector.AngleTo(XYZ.BasisZ);
      angle2 = other.AngleTo(XYZ.BasisZ);

      cmp = Common.DoubleExtensions.Compare(angle, angle2, Constants.Epsilon);
      if (cmp != 0)
      {
        return cmp;
      }

      angle = vector.AngleTo(XYZ.BasisX);
      angle2 = other.AngleTo(XYZ.BasisX);

      return Common.DoubleExtensions.Compare(angle, angle2, Constants.Epsilon);
    }

    /// <summary>
    /// 计算向量之间的角度，锐角模式。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double AcuteAngleBetween(XYZ vector1, XYZ vector2)
    {
      vector1.AssertNotZeroVector(nameof(vector1));
      vector2.AssertNotZeroVector(nameof(vector2));
      var test = vector1.AngleTo(vector2);
      return AngleUtils.ToAcute0(test);
    }

    /// <summary>
    /// 旋转到目标向量。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ RotateTo(XYZ vector, XYZ target, double angle)
    {
      // Parallel vectors have a zero cross product and so no rotation axis, so they are rejected.
      if (XyzExtensions.IsParallelTo(vector, target, Constants.AngleTolerance))
      {
        throw new ParallelException("要旋转的向量与目标向量平行，无法计算旋转后的向量");
      }

      // With axis vector × target, a positive angle turns vector toward target; e.g. X toward Y
      // uses axis +Z, and π/2 yields Y.
      var normal = vector.CrossProduct(target);
      var mirror = Transform.CreateRotation(normal, angle);
      return mirror.OfVector(vector);
    }

    /// <summary>
    /// 获取 Z 轴指向该向量的剖视图 X 轴。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ GetSectionBasisX(XYZ vector)
    {
      // The cross product of a vertical vector with Z would be zero, so global X is used instead.
      if (IsVertical(vector, Constants.AngleTolerance))
      {
        return XYZ.BasisX;
      }
      // E.g. vector Y gives Y × Z = X.
      return vector.CrossProduct(XYZ.BasisZ).Normalize();
    }

    /// <summary>
    /// 获取 Z 轴指向该向量的剖视图 Z 轴。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ GetSectionBasisZ(XYZ vector)
    {
      var x = vector.GetSectionBasisX();
      // X × vector completes a right-handed frame; e.g. vector Y gives X, and X × Y = Z.
      return x.CrossProduct(vector).Normalize();
    }

    /// <summary>
    /// 全面的计算向量的正方向。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ SurveyFront(XYZ vector)
    {
      vector.AssertNotZeroVector(nameof(vector));
      vector = vector.Normalize();

      // Picks one sign for v and -v alike: the first component in the order Z, Y, X that is not
      // within Epsilon of zero is made positive. E.g. (0,-1,0) has Z near zero and negative Y, so
      // (0,1,0) is returned.
      if (DoubleUtils.IsPositive(vector.Z, Constants.Epsilon))
      {
        return vector;
      }

      if (DoubleUtils.IsNegative(vector.Z, Constants.Epsilon))
      {
        return -vector;
      }

      if (DoubleUtils.IsPositive(vector.Y, Constants.Epsilon))
      {
        return vector;
      }

      if (DoubleUtils.IsNegative(vector.Y, Constants.Epsilon))
      {
        return -vector;
      }

      if (DoubleUtils.IsPositive(vector.X, Constants.Epsilon))
      {
        return vector;
      }

      if (DoubleUtils.IsNegative(vector.X, Constants.Epsilon))
      {
        return -vector;
      }

      return vector;
    }

    /// <summary>
    /// 计算向量在平面上的投影。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ VectorProjectToPlane(XYZ vector, Plane pln)
    {
      vector.AssertNotZeroVector(nameof(vector));
      pln.AssertNotNull(nameof(pln));
      // A vector along the normal would project to zero, so it is rejected.
      if (IsParallel(vector, pln.Normal, Constants.AngleTolerance))
      {
        throw new PerpendicularException("向量与平面垂直，无法计算向量在平面上的投影");
      }
      // Two points a vector apart are projected and subtracted; the fixed start point cancels in
      // the difference, leaving the in-plane part of vector.
      var xzy = new XYZ(100.0, 100.0, 100.0);
      var xzy2 = xzy + vector;
      var pt1 = XyzPointUtils.PointProjectOnPlane(xzy, pln);
      var pt2 = XyzPointUtils.PointProjectOnPlane(xzy2, pln);
      return pt2 - pt1;
    }

    /// <summary>
    /// 该向量与输入平面的夹角，仅限于 0-pi/2，不考虑左右。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double AngleFromPlane(XYZ vector, Plane plane)
    {
      vector.AssertNotZeroVector(nameof(vector));
      plane.AssertNotNull(nameof(plane));
      // π/2 minus the angle to the normal: a vector lying in the plane gives 0, and one along
      // Normal gives π/2.
      return (Math.PI / 2.0) - plane.Normal.AngleTo(vector);
    }

    /// <summary>
    /// 参照自旋转。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static XYZ ReferSelfRotation(XYZ mainAxis, XYZ refAxis, XYZ refDir)
    {
      mainAxis.AssertNotZeroVector(nameof(mainAxis));
      refAxis.AssertNotZeroVector(nameof(refAxis));
      refDir.AssertNotZeroVector(nameof(refDir));

      // A refDir along refAxis has no part perpendicular to refAxis, so the triple product below
      // would be zero.
      if (refAxis.IsParallelTo(refDir, Constants.AngleTolerance))
      {
        throw new ParallelException("计算参照自旋转时，参照轴与参照侧方向平行，无法换算侧方向");
      }

      // refAxis × (refDir × refAxis) keeps the part of refDir perpendicular to refAxis; e.g.
      // refAxis (0,0,1) and refDir (1,0,1) give (1,0,0).
      var refTestDir = refAxis.CrossProduct(refDir.CrossProduct(refAxis));

      if (mainAxis.IsParallelTo(refAxis, Constants.AngleTolerance))
      {
        // When the main and reference axes are parallel, the reference side direction applies as
        // it is.
        return refTestDir;
      }

      var line1 = Line.CreateUnbound(XYZ.Zero, mainAxis);
      var line2 = Line.CreateUnbound(XYZ.Zero, refAxis);

      var plane = line1.GetBisectorPlane(line2, Constants.AngleTolerance);

      // The side direction is projected onto the bisector plane of the two axes, carrying it from
      // the reference axis over to the main axis.
      var dirProj = refTestDir.VectorProject(plane);

      // The same triple product keeps only the part of the projected direction perpendicular to
      // mainAxis.
      var resultVector = mainAxis.CrossProduct(dirProj.CrossProduct(mainAxis));

      return resultVector.Normalize();
    }
  }
}
