/*
 * Helpers for creating and placing vertical MEP runs in Revit. The four Create methods build a
 * duct, pipe, cable tray or conduit as a straight run through the pick point's X and Y, between
 * two Z values. Rotate and RotateToViewOrthogonal turn a vertical run about a vertical axis inside
 * a SubTransaction, so the caller must already have a Transaction open. GetReferAngle and
 * CalcNinePatchMove2 only compute an angle and an offset vector and do not change the model.
 * RayHitResults casts a ray along a view's direction to collect hits on horizontal runs,
 * HitResultComparer orders such hits, and IfHitCenterLine tests whether a hit falls on the run's
 * center line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Common;
using MainUi.NorneRixBase;
using RevitCommon;
using Wintellect.PowerCollections;

namespace MainUi.CreateVertical
{
  using static ExceptionHelper;

  internal static class CreateVerticalUiUtil
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Duct CreateDuct(Document doc, MEPCurveType type, MEPSystemType sysType, XYZ pickPoint
      , double startOffset, double endOffset, Level refLevel)
    {
      // startOffset and endOffset are used directly as the Z coordinates of the endpoints, not
      // added to the level's elevation; refLevel supplies only the level id. With start 0 and end
      // 10 the run points up, and with start 10 and end 0 it points down.
      return Duct.Create(doc, sysType.Id, type.Id, refLevel.Id, 
        new XYZ(pickPoint.X, pickPoint.Y, startOffset), new XYZ(pickPoint.X, pickPoint.Y, endOffset));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Pipe CreatePipe(Document doc, MEPCurveType type, MEPSystemType sysType, XYZ pickPoint
      , double startOffset, double endOffset, Level refLevel)
    {
      return Pipe.Create(doc, sysType.Id, type.Id, refLevel.Id, 
        new XYZ(pickPoint.X, pickPoint.Y, startOffset), new XYZ(pickPoint.X, pickPoint.Y, endOffset));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static CableTray CreateCableTray(Document doc, MEPCurveType type, XYZ pickPoint, double startOffset
      , double endOffset, Level refLevel)
    {
      // CableTray.Create and Conduit.Create take no system type and expect the level id after the
      // two points, unlike the duct and pipe overloads.
      return CableTray.Create(doc, type.Id, 
        new XYZ(pickPoint.X, pickPoint.Y, startOffset), new XYZ(pickPoint.X, pickPoint.Y, endOffset), refLevel.Id);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Conduit CreateConduit(Document doc, MEPCurveType type, XYZ pickPoint, double startOffset
      , double endOffset, Level refLevel)
    {
      return Conduit.Create(doc, type.Id, 
        new XYZ(pickPoint.X, pickPoint.Y, startOffset), new XYZ(pickPoint.X, pickPoint.Y, endOffset), refLevel.Id);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void RotateToViewOrthogonal(MEPCurve vertical, XYZ viewUp)
    {
      vertical.AssertRegularMep();

      // A SubTransaction can only start inside an already started Transaction on the same
      // document.
      using (var sub = new SubTransaction(vertical.Document))
      {
        sub.Start();

        var vertLocLine = vertical.GetLine();
        XYZ vertDir;
        // Only runs pointing exactly up or exactly down are accepted, so vertDir is always BasisZ
        // or its negative.
        if (vertLocLine.Direction.IsAlmostEqualTo(XYZ.BasisZ))
        {
          vertDir = XYZ.BasisZ;
        }
        else if (vertLocLine.Direction.IsAlmostEqualTo(-XYZ.BasisZ))
        {
          vertDir = -XYZ.BasisZ;
        }
        else
        {
          throw new InvalidOperationException("RotateToViewOrthogonal : 传入的管线不是立管");
        }

        var axisLine = Line.CreateBound(vertLocLine.GetEndPoint(0), vertLocLine.GetEndPoint(0) + vertDir);
        var selectDir = vertical.GetSelfDirection(RevitOrient.Top);
        // AngleOnPlaneTo gives the counter-clockwise angle about vertDir from the run's Top
        // direction to viewUp. For example, Top = X, viewUp = Y and vertDir = Z gives π/2, and
        // rotating by it turns Top onto viewUp's projection.
        var rotateAngle = selectDir.AngleOnPlaneTo(viewUp, vertDir);
        ElementTransformUtils.RotateElement(vertical.Document, vertical.Id, axisLine, rotateAngle);

        sub.Commit();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static XYZ CalcNinePatchMove2(MEPCurve vertical, XYZ viewRight, XYZ viewUp, double widthGap
      , double heightGap, NorneRixBase.NinePatchWpfAlignment align, MepAdjustment.SpacingMethod roundMethod)
    {
      var vertRound = vertical.IsRound();

      // Round runs accept only Interior or Exterior spacing; any other method throws.
      if (vertRound
          && roundMethod != MepAdjustment.SpacingMethod.Interior 
          && roundMethod != MepAdjustment.SpacingMethod.Exterior)
      {
        throw ArgumentOutOfRange($"{nameof(roundMethod)}", roundMethod.ToString());
      }

      if (!viewRight.IsUnitLength()) viewRight = viewRight.Normalize();
      if (!viewUp.IsUnitLength()) viewUp = viewUp.Normalize();

      var horiUnitMove = 0.0;
      var vertUnitMove = 0.0;

      // For a round run with Interior spacing both extents stay 0, so the offset is only the gap.
      // Otherwise each extent is the width of the solids between their closest and farthest points
      // along that view axis.
      if ((!vertRound) || roundMethod != MepAdjustment.SpacingMethod.Interior)
      {
        var horiPair = vertical.GetSolids().ClosestFarthestPoints(viewRight);
        horiUnitMove = horiPair.First.DistanceOnVector(horiPair.Second, viewRight);

        var vertPair = vertical.GetSolids().ClosestFarthestPoints(viewUp);
        vertUnitMove = vertPair.First.DistanceOnVector(vertPair.Second, viewUp);
      }

      XYZ horiMove;
      // Left moves toward +viewRight and Right toward -viewRight by half the width plus the gap.
      // For example, width 0.5 and gap 0.1 give 0.35. Center and Stretch give no horizontal move.
      switch (align.Horizontal)
      {
        case System.Windows.HorizontalAlignment.Left:
          horiMove = viewRight * (horiUnitMove / 2 + widthGap);
          break;
        case System.Windows.HorizontalAlignment.Right:
          horiMove = -viewRight * (horiUnitMove / 2 + widthGap);
          break;
        default:
          horiMove = XYZ.Zero;
          break;
      }

      XYZ vertMove;
      // Top moves down along -viewUp and Bottom moves up along +viewUp. Center and Stretch give no
      // vertical move.
      switch (align.Vertical)
      {
        case System.Windows.VerticalAlignment.Top:
          vertMove = -viewUp * (vertUnitMove / 2 + heightGap);
          break;
        case System.Windows.VerticalAlignment.Bottom:
          vertMove = viewUp * (vertUnitMove / 2 + heightGap);
          break;
        default:
          vertMove = XYZ.Zero;
          break;
      }

      return horiMove + vertMove;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void Rotate(MEPCurve nonRoundVertical, double angle, XYZ insertXYZ)
    {
      nonRoundVertical.AssertRegularMep();

      using (var sub = new SubTransaction(nonRoundVertical.Document))
      {
        sub.Start();

        var vertLine = nonRoundVertical.GetLine();

        //立管一定是向上向下两个方向的
        var vertDir = (vertLine.Direction.Z.GreaterThan(0) ? vertLine.Direction : -vertLine.Direction)
          .Normalize();

        // The axis passes through insertXYZ, not through the run, so a point off the run's line
        // makes the run swing around it as well as turn. vertDir is forced upward, which makes a
        // positive angle counter-clockwise seen from above.
        var axisLine = Line.CreateBound(insertXYZ, insertXYZ + vertDir);
        ElementTransformUtils.RotateElement(nonRoundVertical.Document, nonRoundVertical.Id, axisLine, angle);

        sub.Commit();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static double GetReferAngle(MEPCurve refElem, XYZ viewUp, Transform totalTran)
    {
      refElem.AssertNotNullAndValid(nameof(refElem));
      refElem.AssertRegularMep();

      // Both of the reference's own directions are mapped through totalTran before the angle is
      // taken, so they are compared in the same frame as viewUp.
      var refFront = totalTran.OfVector(refElem.GetSelfDirection(RevitOrient.Front));

      var refTop = totalTran.OfVector(refElem.GetSelfDirection(RevitOrient.Top));

      var refDir = refTop.GetCardanVector(refFront, XYZ.BasisZ, 0.1.DegToRad());

      // The result is measured counter-clockwise about world Z from viewUp to refDir, in the range
      // 0 to 2π.
      return viewUp.AngleOnPlaneTo(refDir, XYZ.BasisZ);
    }

    /// <summary>
    ///   根据给定的视图和点，求过该点、沿视图投影方向的射线。然后求射线碰到的每条非立管管线的第一个碰撞点
    /// </summary>
    /// 
    /// <param name="pickPnt">参考点</param>
    ///
    /// <param name="ctgr">要查询的管线类型</param>
    /// <param name="vPlan">视图。正交视图和平面视图都可以</param>
    ///
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static List<RayHitResult> RayHitResults(XYZ pickPnt, MepCategory ctgr, ViewPlan vPlan)
    {
      pickPnt.AssertNotNull(nameof(pickPnt));
      vPlan.AssertNotNullAndValid(nameof(vPlan));

      var doc = vPlan.Document;

      //过点pickPoint，沿视图投影方向的射线
      var ray = Line.CreateUnbound(pickPnt, -vPlan.ViewDirection);
      var multiFilter = new ElementMulticlassFilter(MepCategoryUtils.ToTypes(ctgr).ToList());
      // Collecting with the view id limits the search to elements visible in vPlan.
      var collector = new FilteredElementCollector(doc, vPlan.Id).WherePasses(multiFilter);

      var mepCurves = new List<MEPCurve>();
      foreach (MEPCurve item in collector)
      {
        // Only regular, self-orthogonal, non-vertical runs are kept, so risers never count as
        // hits.
        if (!item.IsRegularMep()) continue;
        if (!item.IsSelfOrthogonal()) continue;

        if (item.IsVertical()) continue;
        mepCurves.Add(item);
      }

      var result = new List<RayHitResult>();
      foreach (var mepCurve in mepCurves)
      {
        var rayHitRes = new RayHitResultSet(mepCurve, ray);
        // At most one hit is kept per run, the first in the result set, and runs the ray misses
        // are dropped. The list follows collector order, not distance.
        if (rayHitRes.Any()) result.Add(rayHitRes.First());
      }

      return result;
    }

    /// <summary>
    ///   用于排序光线碰撞结果的比较器
    /// </summary>
    internal sealed class HitResultComparer : IComparer<RayHitResult>
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal HitResultComparer(ViewPlan vPlan)
      {
        vPlan.AssertNotNullAndValid(nameof(vPlan));
        ViewPlan = vPlan;
      }

      private ViewPlan ViewPlan { get; }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Compare(RayHitResult x, RayHitResult y)
      {
        var xMep = (MEPCurve) x.GetElement();
        var yMep = (MEPCurve) y.GetElement();

        var xLine = xMep.GetLine();
        var yLine = yMep.GetLine();

        var projectX = x.HitPoint.UnboundProject(xLine);
        var projectY = y.HitPoint.UnboundProject(yLine);

        var xLinePoints =
          IsFirstStepByStep(xLine);
        var yLinePoints =
          IsFirstStepByStep(yLine);

        // A hit whose projection onto its own line lands on one of that line's endpoints is sorted
        // before a hit that does not.
        var xIsStep = xLinePoints.Any(p => p.IsAlmostEqualTo(projectX));
        var yIsStep = yLinePoints.Any(p => p.IsAlmostEqualTo(projectY));

        if (xIsStep && !yIsStep) return -1;
        if (!xIsStep && yIsStep) return 1;

        // Otherwise the order depends on the angle between x→y and the view's projection
        // direction, which is +Z for ceiling plans and -Z otherwise. In a floor plan, x at Z=10
        // and y at Z=5 give an angle of 0, so x sorts first. Hits at the same point or the same
        // height compare equal.
        var vecXY = y.HitPoint - x.HitPoint;
        var viewProjVec = ViewPlan.ViewType == ViewType.CeilingPlan ? XYZ.BasisZ : -XYZ.BasisZ;
        var radius = vecXY.AngleTo(viewProjVec);

        if (vecXY.IsZeroLength() || radius.AlmostEquals(Math.PI / 2))
        {
          //不使用近大远小的原因是拾取平面是有垂直面这样拾取检测无法正确判断
          return 0;
        }
        if (radius.LessThan(Math.PI / 2))
          return -1;
        return 1;
      }

      //返回线的两个端点
      [MethodImpl(MethodImplOptions.NoInlining)]
      private IList<XYZ> IsFirstStepByStep(Line line)
      {
        var p00 = line.GetEndPoint(0);
        var p02 = line.GetEndPoint(1);
        return new List<XYZ>{p00, p02};
      }
    }

    /// <summary>
    ///   检测射线碰撞结果的命中点是否落在被命中管线的中心线上
    /// </summary>
    /// 
    /// <param name="hitResult"></param>
    /// <param name="vPlan"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IfHitCenterLine(RayHitResult hitResult, ViewPlan vPlan)
    {
      vPlan.AssertNotNullAndValid(nameof(vPlan));

      // A hit on an element that is not a valid MEPCurve never counts as a center-line hit.
      if (!(hitResult.Document.GetElement(hitResult.ElementId) is MEPCurve hitMep)
          || !hitMep.IsValidObject)
        return false;

      var hitMepCenterLine = hitMep.GetLine();
      // The plane passes through the ray origin, perpendicular to the view direction, so
      // projecting onto it gives positions as drawn in the view.
      var plane = PlaneRevit.CreateByNormalAndOrigin(vPlan.ViewDirection, hitResult.Ray.Origin);

      // A run parallel to the view direction within 0.1° would project to a single point. In that
      // case the test is whether the hit lies on the unbounded center line.
      if (hitMepCenterLine.Direction
        .IsParallelTo(vPlan.ViewDirection, 0.1.DegToRad()))
      {
        return hitMepCenterLine.UnboundContains(hitResult.HitPoint);
      }

      // Otherwise both the center line and the hit point are projected onto the view plane, and
      // the hit counts only if its projection lies on the projected segment.
      var vLineProj = hitMepCenterLine.Project(plane);
      var hitProj = hitResult.HitPoint.Project(plane);

      return vLineProj.Contains(hitProj);
    }
  }
}
