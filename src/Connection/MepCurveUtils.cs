/*
 * Connects two to four straight MEP curves by testing how their axes relate (parallel, L, T or
 * cross) and passing the ordered curves to a matching connection class, whose Execute creates the
 * fittings. It also supplies the geometry tests and editing helpers those decisions rely on. The
 * L, T and cross tests build a plane normal to both axes and turn each curve into two projected
 * edge lines offset by half its section size. OnOneSide then decides whether the other curve's
 * axis endpoints fall on one side of those edges. The editing helpers (copy, resize, rotate,
 * extend, shrink, remove transitions, replace or reconnect side fittings) wrap their changes in a
 * Revit SubTransaction, so the caller must already have a Transaction open on the document. No
 * state is kept between calls; everything is read from and written to the curves' document.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Wintellect.PowerCollections;
using Common;
using RevitCommon;
using Connector = Autodesk.Revit.DB.Connector;
using SizeType = RevitCommon.SizeType;
using static System.String;

namespace Connection
{
  /// <summary>
  /// Extension and helper methods on MEPCurve and Connector, plus the projection enums used by the
  /// axis-relationship tests.
  /// </summary>
  internal static class MepCurveUtils
  {
    /// <summary>
    ///   连接2、3、4个直管线图元，按轴线关系生成弯头、三通或四通
    /// </summary>
    /// <param name="elems">要连接的直管线图元</param>
    /// <param name="angle">连接角度</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static IEnumerable<Element> Connect(IEnumerable<MEPCurve> elems, double angle)
    {
      /* 参数判空 */
      elems.AssertNotNullOrEmpty("elems");
      // The checks require a non-empty set of regular curves from one document, of a consistent
      // type, with no element repeated. The count is then dispatched below as 2, 3 or 4.
      elems.AssertRegularMeps();
      elems.AssertSameDocument();
      elems.AssertConsitentType();
      elems.AssertDifferentElement();
      // The normalized angle is what reaches every connection class below that takes an angle.
      angle = angle.ToAcute2();

      // The sequence is materialized once so the count checks and index access below work on a
      // fixed array.
      var squence = elems.ToArray();
      if (squence.Length == 2) {
        if (squence[0].IsCenterParallelTo(squence[1])) {
          // The pair is ordered by MepRoughnessComparer.Outside, then descending by survey
          // direction, then by descending id as the final tie-break, so the order the user
          // selected the curves in does not matter. The element that sorts last is passed as the
          // first constructor argument.
          squence = squence.OrderBy(e => e, MepRoughnessComparer.Outside)
            .ThenByDescending(e => e, MepCurveSurveyDirectionComparer.Default)
            .ThenBy(e => e, ElementIdComparer.Descend).ToArray();
          return new ParallelTwo(squence[1], squence[0], angle).Execute();
        }
        // L is tested before either T order, so a pair that would satisfy both is built as an
        // elbow.
        if (MepCurveExt.IsCenterL(squence[0], squence[1], SizeType.Outside)) {
          squence = squence.OrderBy(e => e, MepRoughnessComparer.Outside)
            .ThenByDescending(e => e, MepCurveSurveyDirectionComparer.Default)
            .ThenBy(e => e, ElementIdComparer.Descend).ToArray();
          // GetElbowVectors returns the pair of vectors (First, Second) that LConnection takes
          // alongside the same element order.
          var result = ElbowBase.GetElbowVectors(squence[1], squence[0]);
          return new LConnection(squence[1], squence[0], result.First, result.Second, angle).Execute();
        }
        // IsCenterT is not symmetric, so both argument orders are tried. The curve in the second
        // position is passed second, and its type's junction preference chooses between a tap and
        // a tee.
        if (MepCurveExt.IsCenterT(squence[0], squence[1], SizeType.Outside)) {
          if (MepCurveExt.GetTapOrTee(squence[1]) == TapOrTee.Tap)
            return new TapTwoConnection(squence[0], squence[1], angle).Execute();
          return new TeeTwoConnection(squence[0], squence[1], angle).Execute();
        }
        if (MepCurveExt.IsCenterT(squence[1], squence[0], SizeType.Outside)) {
          if (MepCurveExt.GetTapOrTee(squence[0]) == TapOrTee.Tap)
            return new TapTwoConnection(squence[1], squence[0], angle).Execute();
          return new TeeTwoConnection(squence[1], squence[0], angle).Execute();
        }
        // Reached only when neither L nor T matched. The cross class takes no angle.
        if (MepCurveExt.IsCenterCross(squence[0], squence[1], SizeType.Outside)) {
          squence = squence.OrderBy(e => e, MepRoughnessComparer.Outside)
            .ThenByDescending(e => e, MepCurveSurveyDirectionComparer.Default)
            .ThenBy(e => e, ElementIdComparer.Descend).ToArray();
          return new CrossTwo(squence[1], squence[0]).Execute();
        }
        // Two curves that match none of the relationships are rejected.
        throw new NotSupportedException();
      }
      if (squence.Length == 3) {
        // Each curve in turn is tried as the centre element, with the other two ordered by the
        // same three-key sort. The first configuration that matches returns immediately.
        foreach (var elem in squence) {
          var left = squence.Where(e => e.Id != elem.Id).OrderBy(e => e, MepRoughnessComparer.Outside)
            .ThenByDescending(e => e, MepCurveSurveyDirectionComparer.Default)
            .ThenBy(e => e, ElementIdComparer.Descend).ToList();
          // When both other curves form a T with elem in the first argument position: if elem is
          // perpendicular to both, two taps give TapDoubleSides and any other mix gives
          // CrossThree. If elem is not perpendicular to both, TapDoubleSides is used whatever the
          // junction types are.
          if (MepCurveExt.IsCenterT(elem, left[0], SizeType.Outside) && MepCurveExt.IsCenterT(elem, left[1], SizeType.Outside)) {
            if (elem.IsCenterPerpendicularTo(left[0]) && elem.IsCenterPerpendicularTo(left[1])) {
              if (MepCurveExt.GetTapOrTee(left[0]) == TapOrTee.Tap && MepCurveExt.GetTapOrTee(left[1]) == TapOrTee.Tap)
                return new TapDoubleSides(elem, left[0], left[1]).Execute();
              return new CrossThree(elem, left[0], left[1]).Execute();
            }
            return new TapDoubleSides(elem, left[0], left[1]).Execute();
          }
          // Otherwise two parallel curves plus a third that is not parallel to them make a tee,
          // with elem as the third argument and the later-sorted parallel curve first.
          if (left[0].IsCenterParallelTo(left[1]) && !elem.IsCenterParallelTo(left[0]))
            return new TeeThreeConnection(left[1], left[0], elem, angle).Execute();
        }
        // No assignment of the three curves matched any pattern.
        throw new NotSupportedException();
      }
      // Four curves are passed in input order with no relationship test.
      if (squence.Length == 4)
        return new CrossFour(squence[0], squence[1], squence[2], squence[3]).Execute();
      // Any other count, such as 1 or 5, reaches this throw.
      throw new NotSupportedException("管线数量不正确，只能连接2、3、4个直管线图元");
    }

    /// <summary>
    /// Tells whether a direction across a rectangular curve runs along its width or its height.
    /// Round curves and directions parallel to the axis throw first. dir is then replaced by
    /// GetSideVector(dir). Width is returned when that vector is parallel to both the Left and
    /// Right self directions, Height when it is parallel to both Top and Bottom, and anything else
    /// throws.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static WidthOrHeight GetWidthOrHeight(this MEPCurve elem, XYZ dir)
    {
      elem.AssertRegularMep();
      if (elem.IsRound()) throw new InvalidOperationException(Format("圆管不能分辨宽或高的方向"));
      dir.AssertNotZeroVector("dir");
      if (elem.GetDirectionVector().IsParallelTo(dir)) throw new InvalidOperationException(Format("方向向量与管线行进方向平行，无法分辨宽或高的方向"));

      dir = elem.GetSideVector(dir);
      if (dir.IsParallelTo(elem.GetSelfDirection(RevitOrient.Left))
            && dir.IsParallelTo(elem.GetSelfDirection(RevitOrient.Right)))
        return WidthOrHeight.Width;
      if (dir.IsParallelTo(elem.GetSelfDirection(RevitOrient.Top))
            && dir.IsParallelTo(elem.GetSelfDirection(RevitOrient.Bottom)))
        return WidthOrHeight.Height;
      throw new InvalidOperationException(Format("传入的方向向量无法分辨非圆管的宽或高的方向"));
    }

    /// <summary>
    /// Reads the junction preference from the curve's type. A routing preference manager, when
    /// present and valid, takes precedence; only without one is the type's own
    /// PreferredJunctionType used. In either source, a value other than Tap or Tee throws
    /// NotSupportedException.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static TapOrTee GetTapOrTee(this MEPCurve elem)
    {
      elem.AssertRegularMep();
      var typeId = elem.GetTypeId();
      var type = elem.Document.GetElement(typeId) as MEPCurveType;
      if (type.RoutingPreferenceManager != null && type.RoutingPreferenceManager.IsValidObject) {
        if (type.RoutingPreferenceManager.PreferredJunctionType == PreferredJunctionType.Tap) return TapOrTee.Tap;
        if (type.RoutingPreferenceManager.PreferredJunctionType == PreferredJunctionType.Tee) return TapOrTee.Tee;
        throw new NotSupportedException();
      }
      if (type.PreferredJunctionType == JunctionType.Tap) return TapOrTee.Tap;
      if (type.PreferredJunctionType == JunctionType.Tee) return TapOrTee.Tee;
      throw new NotSupportedException();
    }

    /// <summary>
    /// Picks the end connector whose BasisZ makes the smallest angle with dir, and returns null
    /// when the curve has no end connectors. If the connectors' BasisZ are +X and −X, dir (1,1,0)
    /// is 45° from the first and 135° from the second, so the +X connector is chosen.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Connector GetEndConnector(this MEPCurve elem, XYZ dir)
    {
      /* 参数判空 */
      elem.AssertNotNullAndValid("elem");
      // Only curves placed by a LocationCurve are accepted, since the connectors are matched
      // against that curve.
      if (elem.Location == null || !(elem.Location is LocationCurve))
        throw new InvalidOperationException(Format("不是管线图元，根据方向向量提取末端连接件失败"));
      dir.AssertNotZeroVector("dir");

      #region 根据与方向向量的夹角排序

      var conns = elem.GetConnectors(ConnectorType.End);
      var connsArray = conns.OrderBy(conn => conn.BasisZ().AngleTo(dir)).ToArray();

      #endregion

      return connsArray.FirstOrDefault(); //夹角最小的Connnector
    }

    /// <summary>
    /// Maps any index ≤ 0 to end 0 and any positive index to end 1, so −3 gives end 0 and 5 gives
    /// end 1. It then returns the end connector nearest that axis endpoint via GetConnectorCloseTo.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Connector GetEndConnector(this MEPCurve elem, int index)
    {
      /* 参数判空 */
      elem.AssertNotNullAndValid("elem");
      if (elem.Location == null || !(elem.Location is LocationCurve))
        throw new InvalidOperationException(Format("不是管线图元，根据端点提取末端连接件失败"));

      var curve = (elem.Location as LocationCurve).Curve;
      if (index <= 0) index = 0;
      else index = 1;
      var endPnt = curve.GetEndPoint(index);
      return elem.GetConnectorCloseTo(endPnt, ConnectorType.End);
    }

    /// <summary>
    /// Tests for an L relationship, measured with the section size kind st. Curves failing
    /// IsRegularMep and parallel pairs give false. The result is true when y's axis endpoints lie
    /// on one side of at least one of x's two edge lines, and x's endpoints likewise for y's edges;
    /// an endpoint on an edge is allowed. The two conditions mirror each other.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsCenterL(this MEPCurve x, MEPCurve y, RevitCommon.SizeType st)
    {
      // L型连接判定没有直径/截面积之间的约束

      /* 参数判空 */
      x.AssertNotNullAndValid("x");
      y.AssertNotNullAndValid("y");

      // 排除预制件
      if (x.IsRegularMep() == false || y.IsRegularMep() == false) return false;

      var lineX = x.GetLine();
      var lineY = y.GetLine();

      // 两个图元的方向必须不平行
      if (x.IsCenterParallelTo(y)) return false;

      // The cross product of the two directions is normal to both axes, so both curves are
      // parallel to the projection plane as GetProjCornerPoints requires. It is nonzero because
      // parallel pairs were rejected just above.
      var descPlaneNormal = lineX.Direction.CrossProduct(lineY.Direction).Normalize();
      var sideLinesX = GetProjSideLines(x, descPlaneNormal, st);
      var lxPt0 = lineX.GetEndPoint(0);
      var lxPt1 = lineX.GetEndPoint(1);
      var sideLinesY = GetProjSideLines(y, descPlaneNormal, st);
      var lyPt0 = lineY.GetEndPoint(0);
      var lyPt1 = lineY.GetEndPoint(1);

      var side1 = ProjSideLine.Left;
      var side2 = ProjSideLine.Right;
      var xLeft = OnOneSide(descPlaneNormal, sideLinesX[side1], new[] { lyPt0, lyPt1 });
      var xRight = OnOneSide(descPlaneNormal, sideLinesX[side2], new[] { lyPt0, lyPt1 });
      var yLeft = OnOneSide(descPlaneNormal, sideLinesY[side1], new[] { lxPt0, lxPt1 });
      var yRight = OnOneSide(descPlaneNormal, sideLinesY[side2], new[] { lxPt0, lxPt1 });
      return (xLeft | xRight) && (yLeft | yRight);
    }

    /// <summary>
    /// True when x's endpoints do not lie strictly on one side of either of y's edge lines, while
    /// y's endpoints lie on one side of at least one of x's edge lines. With allowOnAxis false, an
    /// x endpoint lying on a y edge makes that edge's test false. Swapping x and y changes the
    /// answer, which is why Connect tries both orders.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsCenterT(this MEPCurve x, MEPCurve y, SizeType st)
    {
      /* 参数判空 */
      x.AssertNotNullAndValid("x");
      y.AssertNotNullAndValid("y");

      if (!x.IsRegularMep() || !y.IsRegularMep()) return false;

      // lineX为辅线，lineY为主线
      var lineX = x.GetLine();
      var lineY = y.GetLine();
      // 两个图元的方向必须不平行
      if (lineX.IsParallelTo(lineY)) return false;

      var descPlaneNormal = lineX.Direction.CrossProduct(lineY.Direction).Normalize();
      var sideLinesX = GetProjSideLines(x, descPlaneNormal, st);
      var lxPt0 = lineX.GetEndPoint(0);
      var lxPt1 = lineX.GetEndPoint(1);
      var sideLinesY = GetProjSideLines(y, descPlaneNormal, st);
      var lyPt0 = lineY.GetEndPoint(0);
      var lyPt1 = lineY.GetEndPoint(1);

      var side1 = ProjSideLine.Left;
      var side2 = ProjSideLine.Right;
      var xLeft = OnOneSide(descPlaneNormal, sideLinesX[side1], new[] { lyPt0, lyPt1 });
      var xRight = OnOneSide(descPlaneNormal, sideLinesX[side2], new[] { lyPt0, lyPt1 });
      var yLeft = OnOneSide(descPlaneNormal, sideLinesY[side1], new[] { lxPt0, lxPt1 }, false);
      var yRight = OnOneSide(descPlaneNormal, sideLinesY[side2], new[] { lxPt0, lxPt1 }, false);
      return !yLeft && !yRight && (xLeft | xRight);
    }

    /// <summary>
    /// Uses the same projection as IsCenterT, but is true only when neither curve's endpoints lie
    /// on one side of any edge line of the other. The tests on x's edges allow endpoints on the
    /// edge; the tests on y's edges do not.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsCenterCross(this MEPCurve x, MEPCurve y, SizeType st)
    {
      /* 参数判空 */
      x.AssertNotNullAndValid("x");
      y.AssertNotNullAndValid("y");

      if (!x.IsRegularMep() || !y.IsRegularMep()) return false;

      // lineX为辅线，lineY为主线
      var lineX = x.GetLine();
      var lineY = y.GetLine();
      // 两个图元的方向必须不平行
      if (lineX.IsParallelTo(lineY)) return false;

      var descPlaneNormal = lineX.Direction.CrossProduct(lineY.Direction).Normalize();
      var sideLinesX = GetProjSideLines(x, descPlaneNormal, st);
      var lxPt0 = lineX.GetEndPoint(0);
      var lxPt1 = lineX.GetEndPoint(1);
      var sideLinesY = GetProjSideLines(y, descPlaneNormal, st);
      var lyPt0 = lineY.GetEndPoint(0);
      var lyPt1 = lineY.GetEndPoint(1);

      var side1 = ProjSideLine.Left;
      var side2 = ProjSideLine.Right;
      var xLeft = OnOneSide(descPlaneNormal, sideLinesX[side1], new[] { lyPt0, lyPt1 });
      var xRight = OnOneSide(descPlaneNormal, sideLinesX[side2], new[] { lyPt0, lyPt1 });
      var yLeft = OnOneSide(descPlaneNormal, sideLinesY[side1], new[] { lxPt0, lxPt1 }, false);
      var yRight = OnOneSide(descPlaneNormal, sideLinesY[side2], new[] { lxPt0, lxPt1 }, false);
      return !xLeft && !xRight && !yLeft && !yRight;
    }

    /// <summary>
    /// Deletes transition fittings attached to the curve's ends. For each connected end, only the
    /// first physically connected connector is examined. Invalid connectors or owners are skipped,
    /// and the owner is deleted only when it is a FamilyInstance for which IsTransition is true.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void RemoveTransition(this MEPCurve elem)
    {
      elem.AssertNotNullAndValid("elem");
      // Connectors are collected into an array before any deletion changes the connection graph.
      var connectors = elem.GetConnectors(ConnectorType.End).ToArray();
      using (var subTrans = new SubTransaction(elem.Document)) {
        subTrans.Start();
        foreach (var conn in connectors) {
          if (!conn.IsConnected) continue;
          var firstConn = conn.GetConnectedConnectors(ConnectorType.Physical).FirstOrDefault();
          if (firstConn == null || firstConn.IsValidObject == false ||
              firstConn.Owner == null || firstConn.Owner.IsValidObject == false)
            continue;
          if (firstConn.Owner is FamilyInstance) {
            var fi = firstConn.Owner as FamilyInstance;
            if (fi.IsTransition()) elem.Document.Delete(fi.Id);
          }
        }
        subTrans.Commit();
      }
    }

    /// <summary>
    ///   以参考的管线为样本，在两点之间新建一个管线与参考的管线类型、尺寸相同
    /// </summary>
    /// <param name="refer">The refer.</param>
    /// <param name="p0">The p0.</param>
    /// <param name="p1">The p1.</param>
    /// <returns>MEPCurve.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static MEPCurve CopyMepCurve(MEPCurve refer, XYZ p0, XYZ p1)
    {
      refer.AssertNotNullAndValid("refer");
      refer.AssertRegularMep();
      p0.AssertNotNull("p0");
      p1.AssertNotNull("p1");
      // Line.CreateBound cannot build a zero-length line, so nearly coincident points are refused
      // up front.
      if (p0.IsAlmostEqualTo(p1)) throw new InvalidOperationException(Format("传入的起点和终点距离太近，不能复制直管线图元。"));

      var doc = refer.Document;
      using (var subTrans = new SubTransaction(doc)) {
        subTrans.Start();

        // The reference is copied in place with a zero offset so the copy keeps its type and
        // parameters. The copy's location curve is then replaced by the new line.
        var newLine = Line.CreateBound(p0, p1);
        // 复制一根图元到任意地方,尺寸参数与材料参数都与参照elem一致
        var nid = ElementTransformUtils.CopyElement(doc, refer.Id, XYZ.Zero).First();
        var cpy = doc.GetElement(nid) as MEPCurve;
        (cpy.Location as LocationCurve).Curve = newLine;

        // Size, insulation, lining and self-rotation are matched explicitly afterwards. Rotation
        // comes last because it reads the copy's new axis.
        CopyMepCurveSize(cpy, refer);
        cpy.CopyInsulation(refer);
        cpy.CopyLining(refer);
        cpy.CopySelfRotation(refer);

        subTrans.Commit();
        return cpy;
      }
    }

    /// <summary>
    /// Copies the cross-section size from refer to toModify when both have the same shape. Round
    /// ducts take the outside diameter, while round pipes and conduits take the nominal one.
    /// Rectangular ducts and cable trays take outside width and height. Mixed shapes, or other
    /// curve kinds, leave toModify unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void CopyMepCurveSize(MEPCurve toModify, MEPCurve refer)
    {
      var mepCurves = new[] { toModify, refer };
      // 参数合法性检测
      mepCurves.AssertValidElements();
      mepCurves.AssertSameDocument();
      mepCurves.AssertRegularMeps();
      mepCurves.AssertDifferentElement();
      mepCurves.AssertConsitentType();

      if (toModify.IsRound() && refer.IsRound()) {
        if (toModify is Duct) toModify.SetDiameter(refer.GetDiameter(RevitCommon.SizeType.Outside));
        else if (toModify is Pipe || toModify is Conduit) toModify.SetDiameter(refer.GetDiameter(RevitCommon.SizeType.Nominal));
      } else if (!toModify.IsRound() && !refer.IsRound()) {
        if (toModify is Duct || toModify is CableTray) {
          toModify.SetWidth(refer.GetWidth(RevitCommon.SizeType.Outside));
          toModify.SetHeight(refer.GetHeight(RevitCommon.SizeType.Outside));
        }
      }
    }

    /// <summary>
    /// Spins toRotate about its own axis so its Top self direction matches a target taken from
    /// refer. For parallel axes the target is refer's Top. Otherwise refer's Top is reflected
    /// through the plane that GetBisectorPlane returns for the two lines.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void CopySelfRotation(this MEPCurve toRotate, MEPCurve refer)
    {
      // 参数合法性检测
      var mepCurves = new[] { toRotate, refer };
      mepCurves.AssertValidElements();
      mepCurves.AssertSameDocument();
      mepCurves.AssertRegularMeps();

      var doc = toRotate.Document;

      Plane nml = null;
      Line lineR = null, lineE = null;
      try {
        lineR = toRotate.GetLine();
        lineE = refer.GetLine();
        var tR = toRotate.GetSelfDirection(RevitOrient.Top);
        var tE = refer.GetSelfDirection(RevitOrient.Top);
        XYZ ntE;
        if (lineR.IsParallelTo(lineE)) ntE = tE;
        else {
          nml = lineR.GetBisectorPlane(lineE);
          ntE = Transform.CreateReflection(nml).OfVector(tE);
        }
        // Nothing happens when the tops already agree. A cable tray is also left alone unless
        // IsVertical reports it vertical.
        if (tR.IsSameDirectionAs(ntE)) return;
        if (toRotate is CableTray && !toRotate.IsVertical(null)) return;
        // AngleTo is measured about the axis direction and passed to RotateElement, which takes
        // radians. If the first rotation lands on the wrong side, a rotation of −2 times the angle
        // gives a net −angle: for 30°, the top first turns +30°, then −60°, ending at −30°.
        var degree = tR.AngleTo(ntE, lineR.Direction);
        using (var subTrans = new SubTransaction(doc)) {
          subTrans.Start();
          ElementTransformUtils.RotateElement(doc, toRotate.Id, lineR, degree);
          if (!toRotate.GetSelfDirection(RevitOrient.Top).IsSameDirectionAs(ntE))
            ElementTransformUtils.RotateElement(doc, toRotate.Id, lineR, degree * -2);
          subTrans.Commit();
        }
      } finally {
        // The plane and both lines are disposed here on every path, including the early returns.
        nml?.Dispose();
        lineR?.Dispose();
        lineE?.Dispose();
      }
    }

    /// <summary>
    ///   延长，缩减距离是0的时候，什么也不做
    /// </summary>
    /// <param name="direction">延长的参考方向，为空或与管线垂直时按管线方向</param>
    /// <param name="extend">延长距离，负值为缩减</param>
    /// <returns>是否提交成功</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool Extend(this MEPCurve elem, XYZ direction, double extend)
    {
      elem.AssertNotNull("elem");
      var line = elem.GetLine();
      if (line == null) throw new InvalidOperationException(nameof(elem));
      // Shrinking by the whole length is refused. With a line length of 10, an extend of −10
      // throws, while −4 pulls the chosen end back by 4.
      if (line.Length.AlmostEquals(-extend)) throw new InvalidOperationException(Format("无法缩减为长度为0。"));

      // 默认用管道的方向直接判断，如果给定了方向则优先按方向判断
      var lineDirection = line.Direction;
      XYZ localDirection;
      // A missing or perpendicular direction falls back to the axis direction. Otherwise
      // GetDirectionReferVector derives the direction from the one given.
      if (direction == null || direction.IsPerpendicularTo(lineDirection)) localDirection = lineDirection;
      else localDirection = line.GetDirectionReferVector(direction);

      using (var subTrans = new SubTransaction(elem.Document)) {
        // If the SubTransaction does not start, the method returns false without changes.
        if (subTrans.Start() != TransactionStatus.Started) return false;
        // When the chosen direction matches the axis direction, end 1 moves; otherwise end 0
        // moves. trans is the unit direction scaled by extend, so a negative value moves that end
        // back along the curve.
        var endPt0 = lineDirection.IsSameDirectionAs(localDirection)
                       ? line.GetEndPoint(1)
                       : line.GetEndPoint(0);  // 按照延长的方向判断连接件，得出朝向延长方向的连接件
        var connector = elem.GetConnectorAt(endPt0, ConnectorType.Physical); // 获取对应连接件
        var trans = localDirection.Normalize() * extend;
        // If that end is connected, the neighbouring elements are moved by trans instead of the
        // connector. Otherwise the connector origin itself moves.
        if (connector.IsConnected) {
          // 如果管线另一端也有图元，那么将靠近的图元移动
          var connectors = connector.GetConnectedElements(ConnectorType.Physical);
          var ids0 = connectors.Select(e => e.Id).ToList();
          ElementTransformUtils.MoveElements(elem.Document, ids0, trans);
        } else {
          // 如果另一端图元没有连接件，那么直接移动管线
          connector.Origin += trans;
        }
        return subTrans.Commit() == TransactionStatus.Committed;
      }
    }

    /// <summary>
    ///   沿特定方向延长管线，方向平行于管线
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool ExtendMepCurve(this MEPCurve elem, XYZ extend)
    {
      // Lengthens the curve by extend. A vector along the axis moves end 1; an opposite one moves
      // end 0. With axis (0,0,0)→(10,0,0), extend (−2,0,0) moves end 0 to (−2,0,0), giving length
      // 12. A null or zero vector returns false, and a non-parallel one throws. When the end is
      // connected, only its first connected element is moved.
      elem.AssertNotNull("elem");
      if (!elem.IsRegularMep()) throw new ArgumentOutOfRangeException("elem");
      if (extend == null || extend.IsZeroLength()) return false;
      var line = elem.GetLine();
      if (!extend.IsParallelTo(line.Direction)) throw new InvalidOperationException("Extension vector is not parallel to element.");

      Connector theConn = null;
      Element connectedElem = null;
      // The SubTransaction is created outside a using block so the catch can roll it back. The
      // finally block disposes it.
      var subTrans = new SubTransaction(elem.Document);
      try {
        subTrans.Start();
        if (line.Direction.IsSameDirectionAs(extend)) theConn = elem.GetConnectorAt(line.GetEndPoint(1), ConnectorType.Physical);
        else theConn = elem.GetConnectorAt(line.GetEndPoint(0), ConnectorType.Physical);
        if (theConn.IsConnected) {
          connectedElem = theConn.GetConnectedElements(ConnectorType.Physical).FirstOrDefault();
          ElementTransformUtils.MoveElement(elem.Document, connectedElem.Id, extend);
        } else theConn.Origin += extend;

        if (subTrans.Commit() == TransactionStatus.Committed) return true;
        return false;
      } catch {
        subTrans.RollBack();
        return false;
      } finally {
        connectedElem?.Dispose();
        theConn?.Dispose();
        line?.Dispose();
        subTrans?.Dispose();
      }
    }

    /// <summary>
    ///   沿特定方向缩减管线，方向平行于管线
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool ShrinkMepCurve(this MEPCurve elem, XYZ shrink)
    {
      // Shortens the curve by shrink. A vector opposite the axis moves end 1; otherwise end 0
      // moves. With axis (0,0,0)→(10,0,0), shrink (−3,0,0) moves end 1 to x=7, and (3,0,0) moves
      // end 0 to x=3; both leave length 7. The shrink length must be strictly less than the curve
      // length. Failures roll back and return false.
      elem.AssertNotNull("elem");
      if (!elem.IsRegularMep()) throw new ArgumentOutOfRangeException("elem");
      if (shrink == null || shrink.IsZeroLength()) return false;
      var line = elem.GetLine();
      if (!shrink.IsParallelTo(line.Direction)) throw new InvalidOperationException("Shrinking vector is not parallel to element.");

      // 剪裁方向向量必须不超过图元长度
      if (!shrink.GetLength().LessThan(line.Length)) throw new InvalidOperationException("Shrinking length is longer than element length.");

      Connector theConn = null;
      Element connectedElem = null;
      var subTrans = new SubTransaction(elem.Document);
      try {
        subTrans.Start();
        if (line.Direction.IsOppositeDirection(shrink)) theConn = elem.GetConnectorAt(line.GetEndPoint(1), ConnectorType.Physical);
        else theConn = elem.GetConnectorAt(line.GetEndPoint(0), ConnectorType.Physical);
        if (theConn.IsConnected) {
          connectedElem = theConn.GetConnectedElements(ConnectorType.Physical).FirstOrDefault();
          ElementTransformUtils.MoveElement(elem.Document, connectedElem.Id, shrink);
        } else theConn.Origin += shrink;
        if (subTrans.Commit() == TransactionStatus.Committed)
          return true;
        return false;
      } catch {
        subTrans.RollBack();
        return false;
      } finally {
        theConn?.Dispose();
        connectedElem?.Dispose();
        line?.Dispose();
        subTrans?.Dispose();
      }
    }

    /// <summary>
    ///   通过变径把原来连到旧管线末端的连接件改连到同类新管线的末端连接件
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ReconnectByTransition(Connector oldEndConn, Connector newEndConn)
    {
      // Does nothing unless both connectors are End connectors on MEPCurves of the same runtime
      // type and the old one is connected. The first physically connected connector is detached
      // from the old end and joined to the new end by NewTransitionFitting. When the fitting is
      // created, insulation and lining are copied onto it from the old curve.
      oldEndConn.AssertValidConnector("oldEndConn");
      newEndConn.AssertValidConnector("newEndConn");
      oldEndConn.Owner.Document.AsserSameDocument(newEndConn.Owner.Document);

      var doc = oldEndConn.Owner.Document;
      if (oldEndConn.ConnectorType != ConnectorType.End) return;
      if (newEndConn.ConnectorType != ConnectorType.End) return;
      if (!(oldEndConn.Owner is MEPCurve) || !(newEndConn.Owner is MEPCurve)) return;
      if (oldEndConn.Owner.GetType() != newEndConn.Owner.GetType()) return;
      if (!oldEndConn.IsConnected) return;

      using (var subTrans = new SubTransaction(doc)) {
        subTrans.Start();
        var toConn = oldEndConn.GetConnectedConnectors(ConnectorType.Physical).FirstOrDefault();
        // Disconnecting first frees toConn so the transition fitting can take it.
        toConn.DisconnectFrom(oldEndConn);

        // 老的管线连接通过变径连接
        var transi = doc.Create.NewTransitionFitting(newEndConn, toConn);
        if (transi != null && transi.IsValidObject) {
          transi.CopyInsulation(oldEndConn.Owner);
          Mep.DuctExt.CopyLining(transi, oldEndConn.Owner);
        }
        subTrans.Commit();
      }
    }

    /// <summary>
    /// 重连管线至连接件(其他连接件也可以)
    /// </summary>
    /// <param name="oldCurveConn">管线上端点的连接件</param>
    /// <param name="newElem">要连接的管线</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void ReconnectCurve(this Connector oldCurveConn, MEPCurve newElem)
    {
      // Works only on a Curve-type connector whose owner has the same runtime type as newElem. The
      // fitting on its first physical connection decides the route. Perpendicular taps, caps and
      // spuds are replaced through ReplaceTakeoffFitting; other family instances go to
      // ReconnectSideFitting. Both helpers open their own nested SubTransaction inside this one.
      oldCurveConn.AssertValidConnector("oldCurveConn");
      newElem.AssertNotNullAndValid("newElem");
      newElem.AssertRegularMep();
      oldCurveConn.Owner.Document.AsserSameDocument(newElem.Document);
      var doc = newElem.Document;

      if (oldCurveConn.ConnectorType != ConnectorType.Curve) return;
      if (oldCurveConn.Owner.GetType() != newElem.GetType()) return;

      using (var subTrans = new SubTransaction(doc)) {
        subTrans.Start();
        var conn = oldCurveConn.GetConnectedConnectors(ConnectorType.Physical).FirstOrDefault();
        if (conn.Owner != null && conn.Owner.IsValidObject) {
          if (conn.Owner is FamilyInstance) {
            var fi = conn.Owner as FamilyInstance;
            var pt = fi.GetMepPartType();
            if (pt == PartType.TapPerpendicular || pt == PartType.Cap || pt == PartType.SpudAdjustable || pt == PartType.SpudPerpendicular)
              ReplaceTakeoffFitting(oldCurveConn, newElem);
            else ReconnectSideFitting(oldCurveConn, newElem);
          }
        }
        subTrans.Commit();
      }
    }

    /// <summary>
    ///   在新管线上插入与原管件同类型的侧接管件，并删除原管件
    /// </summary>
    /// <param name="oldCurveConn">旧管线上的连接件</param>
    /// <param name="newElem">要连接的管线</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ReplaceTakeoffFitting(Connector oldCurveConn, MEPCurve newElem)
    {
      oldCurveConn.AssertValidConnector("oldCurveConn");
      newElem.AssertNotNullAndValid("newElem");
      oldCurveConn.Owner.Document.AsserSameDocument(newElem.Document);
      var doc = newElem.Document;

      if (oldCurveConn.ConnectorType != ConnectorType.Curve) return;
      if (oldCurveConn.Owner.GetType() != newElem.GetType()) return;

      var oldElem = oldCurveConn.Owner as MEPCurve;
      using (var subTrans = new SubTransaction(doc)) {
        subTrans.Start();
        var conn = oldCurveConn.GetConnectedConnectors(ConnectorType.Physical).FirstOrDefault();
        var famIns = conn.Owner as FamilyInstance;
        var pt = famIns.GetMepPartType();

        if (pt == PartType.TapPerpendicular || pt == PartType.Cap || pt == PartType.SpudAdjustable || pt == PartType.SpudPerpendicular) {
          // The fitting's end connector that is not tied to the old curve leads to the branch. Its
          // first physical connection is the branch connector the new takeoff will join.
          var toConn = famIns.GetConnectors(ConnectorType.End).Where(c => !c.IsConnectedTo(oldCurveConn)).FirstOrDefault();
          var branchConn = toConn.GetConnectedConnectors(ConnectorType.Physical).FirstOrDefault();
          // The fitting type and the old curve's system type are read before the new fitting is
          // created and the old one deleted.
          var oldFamilyTypeId = famIns.GetTypeId();
          var oldMepSystemTypeId = oldElem.MEPSystem?.GetTypeId();
          // Regenerate brings the document up to date before NewTakeoffFitting places the fitting
          // on newElem.
          doc.Regenerate();
          // 先插入管件，连接到分支管线上
          var takeoff = doc.Create.NewTakeoffFitting(branchConn, newElem);
          // A new curve without a system receives the old curve's system type. Only ducts and
          // pipes are handled.
          if (newElem.MEPSystem == null && oldMepSystemTypeId != null && oldMepSystemTypeId != ElementId.InvalidElementId) {
            if (newElem is Duct) (newElem as Duct).SetSystemType(oldMepSystemTypeId);
            else if (newElem is Pipe) (newElem as Pipe).SetSystemType(oldMepSystemTypeId);
          }
          doc.Regenerate();
          if (takeoff != null && takeoff.IsValidObject) {
            if (oldFamilyTypeId != null && oldFamilyTypeId != ElementId.InvalidElementId) {
              // The new takeoff is switched to the old fitting's type and given its insulation and
              // lining. The old fitting is deleted last so its data stays readable until then.
              takeoff.ChangeTypeId(famIns.GetTypeId());
            }
            takeoff.CopyInsulation(famIns);
            Mep.DuctExt.CopyLining(takeoff, famIns);
          }
          doc.Delete(famIns.Id);
        }

        subTrans.Commit();
      }
    }

    /// <summary>
    ///   检查其他侧接管件能否落在新管线上
    /// </summary>
    /// <param name="oldCurveConn">旧管线上的连接件</param>
    /// <param name="newElem">要连接的管线</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ReconnectSideFitting(Connector oldCurveConn, MEPCurve newElem)
    {
      oldCurveConn.AssertValidConnector("oldCurveConn");
      newElem.AssertNotNullAndValid("newElem");
      oldCurveConn.Owner.Document.AsserSameDocument(newElem.Document);
      var doc = newElem.Document;

      if (oldCurveConn.ConnectorType != ConnectorType.Curve) return;
      if (oldCurveConn.Owner.GetType() != newElem.GetType()) return;

      using (var subTrans = new SubTransaction(doc)) {
        subTrans.Start();
        var conn = oldCurveConn.GetConnectedConnectors(ConnectorType.Physical).FirstOrDefault();
        var famIns = conn.Owner as FamilyInstance;
        var pt = famIns.GetMepPartType();

        // Only fittings other than perpendicular taps and caps are examined here.
        if (pt != PartType.TapPerpendicular && pt != PartType.Cap) {
          var oriPnt = oldCurveConn.Origin;
          var line1 = newElem.GetLine();
          // If the old connector origin, projected onto the new curve's unbounded axis, lies
          // outside the new curve's bounds, the method returns before Commit.
          if (!line1.BoundContains(oriPnt.UnboundProject(line1), true)) return;

          Face oldFace;
          var fBasis = -conn.BasisZ();
          //根据正方向选择一个表面
          oldFace = newElem.SideFacesByVector(fBasis, out var pts).First();
          var ppts = pts.First();

          var facingPhase = famIns.FacingOrientation;
        }
        subTrans.Commit();
      }
    }

    /// <summary>
    ///   获得非圆管
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static MEPCurve GetNonRound(IEnumerable<MEPCurve> elems)
    {
      // Returns null for a null or empty input. Otherwise it returns the element that sorts last
      // under MepRoughnessComparer.Outside among the non-round curves. When every curve is round,
      // it sorts among all of them, so a round curve can be returned.
      if (elems == null || elems.Any() == false) return null;
      var mepCurves = new List<MEPCurve>();
      foreach (var me in elems) {
        var m = ((Element)me) is InsulationLiningBase lining ? lining.GetHost() : me;
        mepCurves.Add(m);
      }
      if (mepCurves.All(e => e.IsRound())) {
        mepCurves.Sort(MepRoughnessComparer.Outside);
        return mepCurves.Last();
      } else {
        var list2 = mepCurves.Where(e => !e.IsRound()).ToList();
        list2.Sort(MepRoughnessComparer.Outside);
        return list2.Last();
      }
    }

    /// <summary>
    ///   给定两个风管中，出都是圆形的话抛出异入常信息
    /// </summary>
    /// <returns>Duct.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static MEPCurve GetNonRoundFromTwo(MEPCurve x, MEPCurve y, out MEPCurve other)
    {
      // When exactly one curve is non-round, it is returned and the other goes to other. When both
      // are non-round, MepRoughnessComparer.GetMostRoughElem chooses, and the choice is matched
      // back by id. Two round curves throw.
      x.AssertValidElement("x");
      y.AssertValidElement("y");
      if (x.IsRound() && y.IsRound()) throw new InvalidOperationException(Format("Section shapes of both elements are round."));
      if (!x.IsRound() && y.IsRound()) {
        other = y;
        return x;
      } else if (x.IsRound() && !y.IsRound()) {
        other = x;
        return y;
      } else {
        // 获得非圆管之中较为粗糙的那个风管
        var mostRough = MepRoughnessComparer.GetMostRoughElem(SizeType.Outside, x, y);
        if (mostRough.SameId(x)) {
          other = y;
          return x;
        } else {
          other = x;
          return y;
        }
      }
    }

    /// <returns>Duct.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static MEPCurve GetNonRoundFromTwo(MEPCurve x, MEPCurve y, out Line nonRoundLine, out MEPCurve other, out Line otherLine)
    {
      // Delegates to the two-curve overload and adds each curve's axis line from GetLine.
      var ds = GetNonRoundFromTwo(x, y, out var mepCurve);
      other = mepCurve;
      otherLine = other?.GetLine();
      nonRoundLine = ds?.GetLine();
      return ds;
    }

    /// <summary>
    ///   获得两个相交(十字）或者平行风管边界面映射到轴线上的端点（端点相互垂直的轴线）
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Dictionary<ProjSideLine, Line> GetProjSideLines(MEPCurve e, XYZ projNml, RevitCommon.SizeType st)
    {
      // The projection plane passes through the curve's middle point with normal projNml. The
      // plane is disposed once the lines are built.
      e.AssertRegularMep();
      projNml.AssertNotZeroVector("e");
      using (var proj = PlaneRevit.CreateByNormalAndOrigin(projNml, e.MiddlePoint()))
        return GetProjSideLines(e, proj, st);
    }

    /// <summary>
    ///   获得管线边界面映射到轴线上的端点（端点相互垂直的轴线）
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Dictionary<ProjSideLine, Line> GetProjSideLines(MEPCurve e, Plane projPln, RevitCommon.SizeType st)
    {
      // Front joins the two corners at axis end 1, and Back the two at end 0. Left runs from end 0
      // to end 1 on the +projDir side, and Right does the same on the −projDir side. Left and
      // Right are therefore the axis-parallel edges used by the L, T and cross tests.
      var epts = GetProjCornerPoints(e, projPln, st);
      var leftBackPos = epts[ProjCornerPoint.LeftFront];
      var rightBackPos = epts[ProjCornerPoint.RightFront];
      var leftFrontPos = epts[ProjCornerPoint.LeftBack];
      var rightFrontPos = epts[ProjCornerPoint.RightBack];
      var l = new Dictionary<ProjSideLine, Line> {
        {ProjSideLine.Front, Line.CreateBound(leftBackPos, rightBackPos)}, {ProjSideLine.Back, Line.CreateBound(leftFrontPos, rightFrontPos)}, {ProjSideLine.Left, Line.CreateBound(leftFrontPos, leftBackPos)},
        {ProjSideLine.Right, Line.CreateBound(rightFrontPos, rightBackPos)}
      };
      return l;
    }

    /// <summary>
    /// Keys for the four projected outline lines returned by GetProjSideLines.
    /// </summary>
    internal enum ProjSideLine
    {
      Front,
      Back,
      Left,
      Right,
    }

    /// <summary>
    ///   获得管线边界面投影到轴线上的两个角点（边缘，一宽，一高）
    /// </summary>
    /// <returns>Dictionary&lt;ProjCornerPoint, XYZ&gt;.</returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Dictionary<ProjCornerPoint, XYZ> GetProjCornerPoints(MEPCurve e, XYZ projNml, RevitCommon.SizeType st)
    {
      // Uses the same plane through the middle point as the side-line overload.
      e.AssertRegularMep();
      projNml.AssertNotZeroVector("e");
      using (var proj = PlaneRevit.CreateByNormalAndOrigin(projNml, e.MiddlePoint()))
        return GetProjCornerPoints(e, proj, st);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Dictionary<ProjCornerPoint, XYZ> GetProjCornerPoints(MEPCurve e, Plane projPln, RevitCommon.SizeType st)
    {
      // The axis must be parallel to the plane. projDir, the plane normal crossed with the axis
      // direction, lies in the plane across the axis, and each endpoint is offset by ± half of
      // sizes.First.Second. For axis (0,0,0)→(10,0,0), normal Z and size 2: projDir is Y, LeftBack
      // is (0,1,0), RightBack (0,−1,0), LeftFront (10,1,0) and RightFront (10,−1,0).
      using (var line = e.GetLine()) {
        if (!line.IsParallelTo(projPln)) throw new InvalidOperationException(Format("MEPCurve is not parallel to project plane."));
        var lineDir = e.GetDirectionVector().Normalize();
        var projDir = projPln.Normal.CrossProduct(lineDir).Normalize();
        var sizes = e.GetSectionSize(projPln.Normal, projDir, st);
        var halfSectionLength = sizes.First.Second / 2;
        var l = new Dictionary<ProjCornerPoint, XYZ>();
        var pt0 = line.GetEndPoint(0);
        var pt1 = line.GetEndPoint(1);
        l.Add(ProjCornerPoint.LeftBack, pt0 + projDir * halfSectionLength);
        l.Add(ProjCornerPoint.RightBack, pt0 - projDir * halfSectionLength);
        l.Add(ProjCornerPoint.LeftFront, pt1 + projDir * halfSectionLength);
        l.Add(ProjCornerPoint.RightFront, pt1 - projDir * halfSectionLength);
        return l;
      }
    }

    /// <summary>
    /// Back corners sit at axis end 0 and Front corners at end 1; Left is offset along +projDir and
    /// Right along −projDir.
    /// </summary>
    internal enum ProjCornerPoint
    {
      LeftFront,
      RightFront,
      LeftBack,
      RightBack
    }

    // points在line的某一侧
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool OnOneSide(XYZ projVec, Line line, IEnumerable<XYZ> points, bool allowOnAxis = true)
    {
      // Projects the line and the points into the plane through line.Origin normal to projVec,
      // then takes each point's shortest vector to the projected line. Points are on one side when
      // every nonzero vector points the same way as the first nonzero one. Points on the line are
      // skipped when allowOnAxis is true and make the result false otherwise; if all points are on
      // the line, the result is allowOnAxis. For a line along X at y=1 with projVec Z, (0,3,0) and
      // (5,2,0) give true, while (0,3,0) and (5,0,0) give false.
      projVec.AssertNotZeroVector("projVec");
      if (projVec.IsParallelTo(line.Direction)) throw new InvalidOperationException(Format("投影向量与轴线平行。")); // 投影向量必须选择轴线以外的方向

      using (var projPln = PlaneRevit.CreateByNormalAndOrigin(projVec, line.Origin))
      using (var projLine = line.Project(projPln)) {
        // anchorVecs is a lazy query, evaluated again by All, First and the loop, all while
        // projPln and projLine are still alive.
        var anchorVecs = points.Select(pt => pt.Project(projPln)).Select(pt => pt.ShortestVectorTo(projLine));
        if (anchorVecs.All(apt => apt.IsZeroLength())) return allowOnAxis;
        var anchor = anchorVecs.First(apt => !apt.IsZeroLength());
        foreach (var vec in anchorVecs) {
          if (vec.IsZeroLength()) {
            if (allowOnAxis) continue;
            return false;
          }
          if (!vec.IsSameDirectionAs(anchor)) return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Tests only the two endpoints of l.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool OnOneSide(XYZ projVec, Line axis, Line l, bool allowOnAxis = true)
    {
      projVec.AssertNotZeroVector("projVec");
      if (projVec.IsParallelTo(axis.Direction)) throw new InvalidOperationException(Format("投影向量与轴线平行。")); // 投影向量必须选择轴线以外的方向
      var points = new[] { l.GetEndPoint(0), l.GetEndPoint(1) };
      return OnOneSide(projVec, axis, points, allowOnAxis);
    }

    /// <summary>
    /// Pools the endpoints of all the lines into one test, so every endpoint must share a side.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool OnOneSide(XYZ projVec, Line axis, IEnumerable<Line> ls, bool allowOnAxis = true)
    {
      projVec.AssertNotZeroVector("projVec");
      if (projVec.IsParallelTo(axis.Direction)) throw new InvalidOperationException(Format("投影向量与轴线平行。")); // 投影向量必须选择轴线以外的方向
      var pts = new List<XYZ>();
      foreach (var l in ls) {
        pts.Add(l.GetEndPoint(0));
        pts.Add(l.GetEndPoint(1));
      }
      return OnOneSide(projVec, axis, pts, allowOnAxis);
    }

    /// <summary>
    ///   第一根线和第二根线在line的两侧
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool OnTwoSides(XYZ projVec, Line axis, Line l1, Line l2, bool allowOnAxis = true)
    {
      // True when l1's endpoints share a side, l2's endpoints share a side, and the four together
      // do not, meaning the two lines lie on opposite sides of axis.
      projVec.AssertNotZeroVector("projVec");
      if (projVec.IsParallelTo(axis.Direction)) throw new InvalidOperationException(Format("投影向量与轴线平行。")); // 投影向量必须选择轴线以外的方向
      var s1 = OnOneSide(projVec, axis, l1, allowOnAxis);
      var s2 = OnOneSide(projVec, axis, l2, allowOnAxis);
      var s3 = OnOneSide(projVec, axis, new[] { l1, l2 }, allowOnAxis);
      return s1 & s2 & !s3;
    }

    /// <summary>
    ///   以图元自身的坐标系为基准，生成用于算法的平面，包括宽度高的方向(左右，上下，前后），相对图元轴线固定位置的后平面/下平面/右平面
    /// </summary>
    /// <param name="elem"></param>
    /// <param name="bendOrient"></param>
    /// <param name="st">截面尺寸类型</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Dictionary<RevitOrient, Plane> GenSelfFourPlanes(MEPCurve elem, RevitOrient bendOrient, RevitCommon.SizeType st)
    {
      // Builds planes in the curve's self frame. nd is the Front self direction, bd the bend
      // direction, and ld = bd × nd the direction across the curve.
      elem.AssertRegularMep();
      bendOrient.AssertSideOrient();

      // side0 picks which self size to read: Top for a left or right bend, Left for a top or
      // bottom bend, Front otherwise.
      RevitOrient side0;
      if (bendOrient == RevitOrient.Left || bendOrient == RevitOrient.Right) side0 = RevitOrient.Top;
      else if (bendOrient == RevitOrient.Top || bendOrient == RevitOrient.Bottom) side0 = RevitOrient.Left;
      else side0 = RevitOrient.Front;
      var nd = elem.GetSelfDirection(RevitOrient.Front);
      var bd = elem.GetSelfDirection(bendOrient);
      var ld = bd.CrossProduct(nd).Normalize();
      var size = elem.GetSizeBySelfOrient(side0, st);
      XYZ ep;
      XYZ nml;
      // The plane through axis end 0 with normal nd is stored under Back, and the plane through
      // end 1 with normal −nd under Top. The Left and Right planes sit half the size from the
      // middle point along ±ld, with normals facing back toward the axis. With size 0.4 and ld =
      // (0,1,0), the Left plane passes 0.2 along +Y from the middle with normal (0,−1,0).
      var dic = new Dictionary<RevitOrient, Plane>();
      ep = elem.GetLine().GetEndPoint(0);
      nml = nd;
      dic.Add(RevitOrient.Back, PlaneRevit.CreateByNormalAndOrigin(nml, ep));
      ep = elem.GetLine().GetEndPoint(1);
      nml = -nd;
      dic.Add(RevitOrient.Top, PlaneRevit.CreateByNormalAndOrigin(nml, ep));
      ep = elem.MiddlePoint() + ld * size / 2;
      nml = -ld;
      dic.Add(RevitOrient.Left, PlaneRevit.CreateByNormalAndOrigin(nml, ep));
      ep = elem.MiddlePoint() - ld * size / 2;
      nml = ld;
      dic.Add(RevitOrient.Right, PlaneRevit.CreateByNormalAndOrigin(nml, ep));
      return dic;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Dictionary<RevitOrient, Plane> GenSurveyFourPlanes(MEPCurve elem, RevitOrient sideOrient, RevitCommon.SizeType st)
    {
      // Builds planes in the survey frame. distToMiddle is half the diameter for round curves. For
      // rectangular ones it is half the width when survey top maps to self Top or Bottom, half the
      // height when it maps to Left or Right, and any other mapping throws.
      elem.AssertRegularMep();
      sideOrient.AssertSideOrient();
      var l = elem.GetLine();
      var mp = elem.MiddlePoint();
      var surveyFront = elem.GetSurveyFront();
      var surveyBack = -surveyFront;
      var surveyTop = elem.GetSurveyDirection(RevitOrient.Top);
      var surveyLeft = elem.GetSurveyDirection(RevitOrient.Left);
      var surveyRight = elem.GetSurveyDirection(RevitOrient.Right);
      // The MinValue start is replaced on every branch that does not throw.
      var distToMiddle = double.MinValue;
      if (elem.IsRound()) {
        distToMiddle = elem.GetDiameter(st) / 2;
      } else {
        var selfOrientBySurveyTop = elem.GetSelfSideOrient(surveyTop);
        if (selfOrientBySurveyTop == RevitOrient.Top || selfOrientBySurveyTop == RevitOrient.Bottom) distToMiddle = elem.GetWidth(st) / 2;
        else if (selfOrientBySurveyTop == RevitOrient.Left || selfOrientBySurveyTop == RevitOrient.Right) distToMiddle = elem.GetHeight(st) / 2;
        else throw Common.ExceptionHelper.ArgumentOutOfRange("selfOrientBySurveyTop", selfOrientBySurveyTop.ToString());
      }

      // Front and Back planes pass through the axis endpoints that GetEndPointByDirection picks
      // for the survey front and back, with normals opposite those directions. Left and Right
      // planes are offset from the middle point by distToMiddle along the survey left and right,
      // with normals pointing back toward it.
      var dic = new Dictionary<RevitOrient, Plane>();
      var ep = l.GetEndPointByDirection(surveyFront);
      var nml = (-surveyFront);
      var pln = PlaneRevit.CreateByNormalAndOrigin(nml, ep);
      dic.Add(RevitOrient.Front, pln);
      ep = l.GetEndPointByDirection(surveyBack);
      nml = (-surveyBack);
      var pln2 = PlaneRevit.CreateByNormalAndOrigin(nml, ep);
      dic.Add(RevitOrient.Back, pln2);
      ep = mp + surveyLeft * distToMiddle;
      nml = -surveyLeft;
      var pln5 = PlaneRevit.CreateByNormalAndOrigin(nml, ep);
      dic.Add(RevitOrient.Left, pln5);
      ep = mp + surveyRight * distToMiddle;
      nml = -surveyRight;
      var pln6 = PlaneRevit.CreateByNormalAndOrigin(nml, ep);
      dic.Add(RevitOrient.Right, pln6);
      return dic;
    }
  }
}
