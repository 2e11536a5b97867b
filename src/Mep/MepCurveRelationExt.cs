/*
 * Adds extension methods on MEPCurve for geometric relations (coplanar, collinear, parallel,
 * perpendicular, L, T and cross). Each one forwards its arguments unchanged to the matching
 * MepRelationUtils method and returns that result. Unless given, outerTolerance is 0 and sizes use
 * SizeType.Outside, and any out vector is whatever MepRelationUtils assigns.
 */
using System.Collections.Generic;
using System.Windows;
using Autodesk.Revit.DB;
using RevitCommon;

using Line = Autodesk.Revit.DB.Line;

namespace Mep
{
  /// <summary>
  /// 管线关系工具类
  /// </summary>
  public static class MepCurveRelationExt
  {
    /// <summary>
    /// Works on a whole sequence of curves rather than a pair, passing the sequence through as
    /// given.
    /// </summary>
    public static bool AreCoplanar(this IEnumerable<MEPCurve> elems, double outerTolerance = 0, SizeType st = SizeType.Outside)
    {
      return MepRelationUtils.AreCoplanar(elems, outerTolerance, st);
    }

    public static bool IsCollinearTo(this MEPCurve x, MEPCurve y, double outerTolerance = 0, SizeType st = SizeType.Outside)
    {
      return MepRelationUtils.IsCollinearTo(x, y, outerTolerance, st);
    }

    public static bool IsCoplanarParallelTo(this MEPCurve x, MEPCurve y, out XYZ nml, double outerTolerance = 0, SizeType st = SizeType.Outside)
    {
      return MepRelationUtils.IsCoplanarParallelTo(x, y, out nml, outerTolerance, st);
    }

    /// <summary>
    /// Forwards to MepRelationUtils.IsCoplanarUnparallel, whose name lacks this wrapper's To
    /// suffix.
    /// </summary>
    public static bool IsCoplanarUnparallelTo(this MEPCurve x, MEPCurve y, out XYZ nml, double outerTolerance = 0, SizeType st = SizeType.Outside)
    {
      return MepRelationUtils.IsCoplanarUnparallel(x, y, out nml, outerTolerance, st);
    }

    public static bool IsCoplanarPerpendicularTo(this MEPCurve x, MEPCurve y, out XYZ nml, double outerTolerance = 0, SizeType st = SizeType.Outside)
    {
      return MepRelationUtils.IsCoplanarPerpendicularTo(x, y, out nml, outerTolerance, st);
    }

    /// <summary>
    /// Forwards to MepRelationUtils.IsSpatialUncoplanarTo; this wrapper's name drops the Spatial
    /// prefix.
    /// </summary>
    public static bool IsUncoplanarTo(this MEPCurve x, MEPCurve y, double outerTolerance = 0, SizeType st = SizeType.Outside)
    {
      return MepRelationUtils.IsSpatialUncoplanarTo(x, y, outerTolerance, st);
    }

    /// <summary>
    /// The coplanar forms of L, T and cross take a tolerance and return a normal through out, while
    /// the plain IsL, IsT and IsCross below take only the size type.
    /// </summary>
    public static bool IsLCoplanar(this MEPCurve x, MEPCurve y, out XYZ normal, double outerTolerance = 0, SizeType st = SizeType.Outside)
    {
      return MepRelationUtils.IsLCoplanar(x, y, out normal, outerTolerance, st);
    }

    public static bool IsL(this MEPCurve x, MEPCurve y, SizeType st = SizeType.Outside)
    {
      return MepRelationUtils.IsL(x, y, st);
    }

    public static bool IsTCoplanar(this MEPCurve x, MEPCurve y, out XYZ normal, double outerTolerance = 0, SizeType st = SizeType.Outside)
    {
      return MepRelationUtils.IsTCoplanar(x, y, out normal, outerTolerance, st);
    }

    public static bool IsT(this MEPCurve x, MEPCurve y, SizeType st = SizeType.Outside)
    {
      return MepRelationUtils.IsT(x, y, st);
    }

    public static bool IsCrossedBy(this MEPCurve x, MEPCurve y, out XYZ normal, double outerTolerance = 0, SizeType st = SizeType.Outside)
    {
      return MepRelationUtils.IsCrossedBy(x, y, out normal, outerTolerance, st);
    }

    public static bool IsCross(this MEPCurve x, MEPCurve y, SizeType st = SizeType.Outside)
    {
      return MepRelationUtils.IsCross(x, y, st);
    }
  }
}
