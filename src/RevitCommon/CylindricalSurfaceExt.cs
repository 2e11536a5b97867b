/*
 * Intersects a line with a cylindrical surface in plan: the line and the cylinder origin are
 * flattened to z = 0, and the plan distance between them is compared with the radius, using width,
 * to choose Disjoint, Tangent or Intersecting. Each plan hit point is then lifted back onto the
 * original 3D line by intersecting a vertical line through it.
 */
using Common;
using Wintellect.PowerCollections;
#region Namespaces

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;


#endregion

namespace RevitCommon
{
  /// <summary>
  ///   extension method for cylindrical surface
  /// </summary>
  public static class CylindricalSurfaceExt
  {
    /// <summary>
    ///   get the intersection of a cylindrical surface and a line,
    ///   will ignore the height of the surface and the z value of the line
    /// </summary>
    /// <param name="surface"></param>
    /// <param name="line"></param>
    /// <param name="width">expand width for the circle radius in cartesian coordination</param>
    /// <param name="list"></param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static LineCircleRelation Intersect(this CylindricalSurface surface,
     Line line,
     double width,
     out IList<XYZ> list)
    {
      surface.AssertNotNull("surface");
      line.AssertNotNull("line");
      if ( width.IsNegative(Constants.Epsilon) )
      {
        throw new ArgumentOutOfRangeException("width");
      }
      // The list is created before any return, so a Disjoint result hands back an empty list
      // rather than null.
      list = new List<XYZ>();
      XYZ p1, p2;
      if ( line.IsBound )
      {
        p1 = line.GetEndPoint(0);
        p2 = line.GetEndPoint(1);
      }
      else
      {
        // An unbound line has no end points, so its origin and origin plus direction serve as the
        // two points.
        p1 = line.Origin;
        p2 = p1 + line.Direction;
      }
      var l = Line.CreateUnbound(new XYZ(p1.X, p1.Y, 0),
       new XYZ(p2.X, p2.Y, 0) - new XYZ(p1.X, p1.Y, 0));
      var p = new XYZ(surface.Origin.X, surface.Origin.Y, 0);
      var distance = p.DistanceTo(l);
      var com = distance.Compare(surface.Radius, width);
      if ( com > 0 )
      {
        return LineCircleRelation.Disjoint;
      }
      var ir = l.Project(p);
      IntersectionResultArray results;
      SetComparisonResult res;
      if ( com == 0 )
      {
        // A vertical line through the plan point meets the original line at its real Z; a bound
        // line that ends short of it adds no point.
        var ol = Line.CreateUnbound(ir.XYZPoint, XYZ.BasisZ);
        res = ol.Intersect(line, out results);
        if ( res == SetComparisonResult.Overlap )
        {
          list.Add(results[0].XYZPoint);
        }
        return LineCircleRelation.Tangent;
      }
      var v = ir.XYZPoint - p;
      // Half the chord length: for radius 5 and distance 3 this gives 4, so the hits lie 4 units
      // either side of the foot of the perpendicular.
      var len = System.Math.Sqrt(surface.Radius*surface.Radius - distance*distance);
      var v1 = p + v + l.Direction*len;
      var v2 = p + v - l.Direction*len;
      var l1 = Line.CreateUnbound(v1, XYZ.BasisZ);
      var l2 = Line.CreateUnbound(v2, XYZ.BasisZ);
      res = l1.Intersect(line, out results);
      if ( res == SetComparisonResult.Overlap )
      {
        list.Add(results[0].XYZPoint);
      }
      res = l2.Intersect(line, out results);
      if ( res == SetComparisonResult.Overlap )
      {
        list.Add(results[0].XYZPoint);
      }
      return LineCircleRelation.Intersecting;
    }
  }
}
