/*
 * Extends UIView with lookups for its owning document, its center and its two zoom corners in a
 * fixed order. UiViewUtil does the corner geometry. SquareCorners takes the sorted corners and the
 * view center and shrinks the window to a square around that center.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Wintellect.PowerCollections;
using Common;

namespace RevitCommon
{
  public static class UIViewExt
  {
    /// <summary>
    /// 遍历 Revit 应用程序中所有打开的文档，判断
    /// 指定资源的 ID 是否在其中。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Document Document( this UIView uiv )
    {
      ArgumentHelperExtensions.AssertNotNullAndValid( uiv, "uiv" );

      // Returns the first open document that contains the view's id, or null when none does.
      // Element ids belong to a single document, so with several documents open, the match depends
      // on the order in which they are enumerated.
      foreach( Document doc in Workspace.App.Documents )
      {
        if( doc.HasElement( uiv.ViewId ) )
        {
          return doc;
        }
      }

      return null;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static XYZ Center( this UIView uiv )
    {
      return ViewUtils.Center( uiv );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Pair<XYZ, XYZ> SortedCorners( this UIView uiv )
    {
      return UiViewUtil.SortedCorners( uiv );
    }
  }

  internal static class UiViewUtil
  {
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static Pair<XYZ, XYZ> SortedCorners( UIView uiv )
    {
      ArgumentHelperExtensions.AssertNotNullAndValid( uiv, "uiv" );

      const double z_epsilon = 1e-9;
      // GetZoomCorners gives opposite corners of the view window, and only the first and last
      // entries are used.
      IList<XYZ> corners = uiv.GetZoomCorners();
      XYZ xyz1 = corners.First();
      XYZ xyz2 = corners.Last();

      // Z decides the order first and Y second, each compared with a tolerance of 1e-9, and xyz1
      // comes first whenever both tie. For example, (0,0,5) and (10,8,2) differ in Z, so the
      // result is ((10,8,2), (0,0,5)).
      if( xyz1.Z.LessThan( xyz2.Z, z_epsilon ) )
      {
        return new Pair<XYZ, XYZ>( xyz1, xyz2 );
      }
      else if( xyz1.Z.GreaterThan( xyz2.Z, z_epsilon ) )
      {
        return new Pair<XYZ, XYZ>( xyz2, xyz1 );
      }
      else if( xyz1.Y.LessThan( xyz2.Y, z_epsilon ) )
      {
        return new Pair<XYZ, XYZ>( xyz1, xyz2 );
      }
      else if( xyz1.Y.GreaterThan( xyz2.Y, z_epsilon ) )
      {
        return new Pair<XYZ, XYZ>( xyz2, xyz1 );
      }
      else if( xyz1.X.LessThan( xyz2.X, z_epsilon ) )
      {
        return new Pair<XYZ, XYZ>( xyz1, xyz2 );
      }
      else if( xyz2.X.GreaterThan( xyz2.X, z_epsilon ) )
      {
        return new Pair<XYZ, XYZ>( xyz2, xyz1 );
      }
      else
      {
        return new Pair<XYZ, XYZ>( xyz1, xyz2 );
      }
    }

    /// <summary>
    /// 视图窗口在视图平面上的“正方形”边界的左下角和右上角点：中心同窗口中心，边长为窗口较小维度的尺寸。
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static Pair<XYZ, XYZ> SquareCorners( UIView uiv, View v )
    {
      ArgumentHelperExtensions.AssertNotNullAndValid( uiv, "uiv" );
      ArgumentHelperExtensions.AssertNotNullAndValid( v, "v" );

      var upD = v.UpDirection;
      var rightD = v.RightDirection;
      var corners = SortedCorners( uiv );
      var center = uiv.Center();
      // Half extents along the view's right and up directions; the smaller one is the half side.
      var dist = System.Math.Min( corners.First.DistanceOnVector( corners.Second, rightD ),
                                  corners.First.DistanceOnVector( corners.Second, upD ) ) / 2;
      // With corners 40 apart along the right direction and 20 apart along up, dist is 10, which
      // gives a 20 by 20 square running from center minus 10 in both directions to center plus 10.
      return new Pair<XYZ, XYZ>( center - upD * dist - rightD * dist, center + upD * dist + rightD * dist );
    }
  }
}
