/*
 * Reads the members of a stacked wall, and a wall's bottom and top elevations, from Revit
 * parameters.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Wintellect.PowerCollections;
using Common;

namespace RevitCommon
{
  public static class WallUtils
  {
    [MethodImpl( MethodImplOptions.NoInlining )]
    public static IList<Wall> GetStackedWallMembers(
      Wall stackedWall )
    {
      ArgumentHelperExtensions.AssertNotNull( stackedWall, "stackedWall" );

      if( stackedWall.GetBuiltInCategory()
        != BuiltInCategory.OST_StackedWalls )
      {
        throw new ArgumentException( string.Format(
          "{0} 不是叠层墙。", stackedWall ) );
      }

      IList<ElementId> ids = stackedWall.GetStackedWallMemberIds();
      ICollection<Element> elems = stackedWall.Document.GetElements(
        ids );
      // Cast<Wall> throws if any returned element is not a Wall. Null entries pass through the
      // cast and are then dropped by the filter.
      return elems.Cast<Wall>().Where( w => w != null ).ToList();
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Pair<double, double> GetBottomTopElevation(
      Wall wall )
    {
      ArgumentHelperExtensions.AssertNotNull( wall, "wall" );

      Pair<double, double> pair = new Pair<double, double>();

      Level level = wall.GetReferLevels().First();
      double offset = wall.get_Parameter(
        BuiltInParameter.WALL_BASE_OFFSET ).AsDouble();
      // The bottom is the first refer level's elevation plus the base offset, and the top adds the
      // user height, all in Revit internal units. For example, a level at 10 with an offset of 2
      // and a height of 9 gives (12, 21).
      pair.First = level.Elevation + offset;

      double height = wall.get_Parameter(
        BuiltInParameter.WALL_USER_HEIGHT_PARAM ).AsDouble();
      pair.Second = pair.First + height;

      return pair;
    }
  }
}
